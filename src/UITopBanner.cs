/*
 * Empty, obsolete subclass of the namespaced UITopBanner, excluded from the Add Component menu.
 */
#pragma warning disable 0618

using System;
using Briralix.Ixvatec;
using UnityEngine;

[Obsolete("Use class Briralix.Ixvatec.UITopBanner")]
[AddComponentMenu("")]
public class UITopBanner : Briralix.Ixvatec.UITopBanner
{
}
#pragma warning restore 0618
