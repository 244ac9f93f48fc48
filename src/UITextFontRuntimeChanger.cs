/*
 * Obsolete global-namespace subclass that adds nothing to the namespaced font changer and is
 * hidden from the component menu.
 */
#pragma warning disable 0618

using System;
using Briralix.Ixvatec;
using UnityEngine;

[Obsolete("Use class Briralix.Ixvatec.UITextFontRuntimeChanger")]
[AddComponentMenu("")]
public class UITextFontRuntimeChanger : Briralix.Ixvatec.UITextFontRuntimeChanger
{
}
#pragma warning restore 0618
