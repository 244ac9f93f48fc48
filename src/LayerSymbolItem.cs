/*
 * Empty, serializable global-namespace subclass of the namespaced LayerSymbolItem, marked
 * obsolete.
 */
#pragma warning disable 0618

using System;
using Briralix.Ixvatec;

[Obsolete("Use class Briralix.Ixvatec.LayerSymbolItem")]
[Serializable]
public class LayerSymbolItem : Briralix.Ixvatec.LayerSymbolItem
{
}
#pragma warning restore 0618
