/*
 * Wraps a single AssetImage in a signal object whose field is set once in the constructor.
 */
using Briralix.Ixvatec;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
	public class InitializeAssetImageSignal
	{
		public readonly AssetImage AssetImage;

		public InitializeAssetImageSignal(AssetImage assetImage)
		{
			this.AssetImage = assetImage;
		}
	}
}
