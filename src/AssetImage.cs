/*
 * Empty obsolete subclass of Briralix.Ixvatec.AssetImage, adding no behaviour.
 */
using System;
using UnityEngine;

[Obsolete("Use class Briralix.Ixvatec.AssetImage")]
[AddComponentMenu(null)]
public class AssetImage : Briralix.Ixvatec.AssetImage
{
}
