/*
 * Runs hint usage between other components over the signal bus. It remembers the last regular
 * symbol chosen through SetSymbolSignal. When a hint item is then selected, it fires a search for
 * that symbol's image and reselects the symbol with auto-select off. When a search starts, it pans
 * and zooms the camera to the found image and, if a hint is under way, fires UseSymbolSignal for
 * it. Subscriptions are added in Initialize and removed in Dispose.
 */
using System;
using System.Collections;
using Briralix.Ixvatec.Signals;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
	public class MagicController : IInitializable, IDisposable
	{
		[Inject] private readonly SignalBus _signalBus;
		[Inject] private readonly CameraManager _cameraManager;
		[Inject] private readonly ViewerCameraManager _viewerCameraManager;
		[Inject] private readonly CoroutineManager _coroutineManager;

		/// <summary>
		/// Last regular symbol and its checker, kept so a later hint can search for it and reselect
		/// it.
		/// </summary>
		private LayerSymbolItem _symbol;
		private Action<Action> _canUseChecker;
		/// <summary>
		/// Set only while the search signal below is being fired.
		/// </summary>
		private LayerSymbolItem _hint;

		public void Initialize()
		{
			_signalBus.Subscribe<SetSymbolSignal>(OnSetSymbol);
			_signalBus.Subscribe<StartSearchLayerImageBySymbolSignal>(OnStartSearch);
		}

		public void Dispose()
		{
			_signalBus.TryUnsubscribe<SetSymbolSignal>(OnSetSymbol);
			_signalBus.TryUnsubscribe<StartSearchLayerImageBySymbolSignal>(OnStartSearch);
		}

		private void OnSetSymbol(SetSymbolSignal signal)
		{
			var symbol = signal.SymbolItem;
			if (symbol == null)
			{
				return;
			}

			if (symbol.ItemType == GameEnums.SymbolItems.Symbol)
			{
				_symbol = symbol;
				_canUseChecker = signal.CanUseChecker;
			}
			else if (symbol.ItemType == GameEnums.SymbolItems.Hint && _symbol != null)
			{
				_coroutineManager.StartCoroutine(HintCoroutine(symbol));
			}
		}

		private IEnumerator HintCoroutine(LayerSymbolItem hint)
		{
			// Waiting one frame lets the current SetSymbolSignal dispatch finish before new
			// signals are fired.
			yield return null;

			// OnStartSearch counts a search as hint-driven only if it is fired synchronously
			// inside this Fire, because _hint is cleared right after it returns.
			_hint = hint;
			_signalBus.Fire(new FindLayerImageBySymbolSignal(_symbol));
			_hint = null;

			// Reselects the remembered symbol with auto-select off.
			_signalBus.Fire(new SetSymbolSignal(_symbol, _canUseChecker, false));
		}

		private void OnStartSearch(StartSearchLayerImageBySymbolSignal signal)
		{
			_cameraManager.OnTranslate(true, signal.ImageItem.transform.position);
			_cameraManager.OnZooming(true, _viewerCameraManager.MinZoomCoef);

			if (_hint != null)
			{
				_signalBus.Fire(new UseSymbolSignal(_hint));
			}
		}
	}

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
