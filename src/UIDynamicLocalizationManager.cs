/*
 * Keeps the old global-namespace component name working as an empty obsolete subclass, with
 * obsolete warnings muted.
 */
#pragma warning disable 0618

using System;
using Briralix.Localization;
using UnityEngine;

[Obsolete("Use class Briralix.Localization.UIDynamicLocalizationManager")]
[AddComponentMenu("")]
public class UIDynamicLocalizationManager : Briralix.Localization.UIDynamicLocalizationManager
{
}
#pragma warning restore 0618
