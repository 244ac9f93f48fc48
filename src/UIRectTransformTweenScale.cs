/*
 * Empty global-namespace subclass of the namespaced scale tween, marked obsolete and hidden.
 */
#pragma warning disable 0618

using System;
using Briralix;
using UnityEngine;

[Obsolete("Use class Briralix.UIRectTransformTweenScale")]
[AddComponentMenu("")]
public class UIRectTransformTweenScale : Briralix.UIRectTransformTweenScale
{
}
#pragma warning restore 0618
