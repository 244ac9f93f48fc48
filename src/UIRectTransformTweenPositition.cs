/*
 * Obsolete subclass spelled Positition that only inherits the namespaced position tween and is
 * hidden from menus.
 */
#pragma warning disable 0618

using System;
using Briralix;
using UnityEngine;

[Obsolete("Use class Briralix.UIRectTransformTweenPosition")]
[AddComponentMenu("")]
public class UIRectTransformTweenPositition : Briralix.UIRectTransformTweenPosition
{
}
#pragma warning restore 0618
