/*
 * Obsolete empty subclass in the global namespace, kept out of the Add Component menu by an empty
 * path.
 */
#pragma warning disable 0618

using System;
using Briralix.Localization;
using UnityEngine;

[Obsolete("Use class Briralix.Localization.UIDynamicLocalizationText")]
[AddComponentMenu("")]
public class UIDynamicLocalizationText : Briralix.Localization.UIDynamicLocalizationText
{
}
#pragma warning restore 0618
