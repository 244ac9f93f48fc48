/*
 * Hidden, obsolete global-namespace subclass that adds nothing to the namespaced alpha tween.
 */
#pragma warning disable 0618

using System;
using Briralix;
using UnityEngine;

[Obsolete("Use class Briralix.UICanvasAlphaTween")]
[AddComponentMenu("")]
public class UICanvasAlphaTween : Briralix.UICanvasAlphaTween
{
}
#pragma warning restore 0618
