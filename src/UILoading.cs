/*
 * Empty, obsolete global-namespace UILoading subclass hidden from the Add Component menu.
 */
#pragma warning disable 0618

using System;
using Briralix.Ixvatec;
using UnityEngine;

[Obsolete("Use class Briralix.Ixvatec.UILoading")]
[AddComponentMenu("")]
public class UILoading : Briralix.Ixvatec.UILoading
{
}
#pragma warning restore 0618
