/*
 * Empty global-namespace alias of the namespaced LayerImageItem, hidden from the Add Component
 * menu.
 */
#pragma warning disable 0618

using System;
using Briralix.Ixvatec;
using UnityEngine;

[Obsolete("Use class Briralix.Ixvatec.LayerImageItem")]
[AddComponentMenu("")]
public class LayerImageItem : Briralix.Ixvatec.LayerImageItem
{
}
#pragma warning restore 0618
