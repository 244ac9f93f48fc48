/*
 * Declares three signals: a save request with a callback and a finish flag, a viewer tween trigger
 * whose Full flag stays writable, and a request that hands back the next symbol through a
 * callback.
 */
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
	public class SaveDataSignal
	{
		public readonly System.Action Callback;
		public readonly bool Finish;

		public SaveDataSignal(System.Action callback, bool finish)
		{
			Callback = callback;
			Finish = finish;
		}
	}

	public class PlayViewerTweenSignal
	{
		public bool Full;

		public PlayViewerTweenSignal(bool full)
		{
			Full = full;
		}
	}

	public class GetNextSymbolSignal
	{
		public readonly System.Action<LayerSymbolItem> Callback;

		public GetNextSymbolSignal(System.Action<LayerSymbolItem> callback)
		{
			Callback = callback;
		}
	}
}
