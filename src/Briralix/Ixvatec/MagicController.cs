using UnityEngine;
using ZenMagicShop;
using Zenject;

namespace Briralix.Ixvatec
{
	public class StartSearchLayerImageBySymbolSignal
	{
		public readonly LayerSymbolItem SymbolItem;
		public readonly LayerImageItem ImageItem;
		public StartSearchLayerImageBySymbolSignal(LayerSymbolItem symbolItem, LayerImageItem imageItem)
		{
			SymbolItem = symbolItem;
			ImageItem = imageItem;
		}
	}

	public class OnCheerSignal
	{
		public OnCheerSignal()
		{
		}
	}
}
