/*
 * Builds and scrolls a horizontal strip of symbol items. SetSymbols rebuilds one UISymbolItem per
 * symbol from a template under the scroll content, plays the position tween forward, and
 * reinitializes occlusion a frame later. When a symbol is selected outside the tutorial, the panel
 * finds its item, looking first among the symbol items and then among the magic items gathered in
 * Start. If the item sits at or beyond either end pivot, the panel scrolls it into view against a
 * chosen pivot. Completing an image plays the tween in reverse.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Zenject;

namespace Briralix.Ixvatec
{
	public class UISymbolsPanel : MonoBehaviour
	{
		[SerializeField] private ScrollRect _scrollRect = null;
		[SerializeField] private UISymbolItem _baseSymbolItem = null;
		[SerializeField] private UIRectTransformTweenPosition _positionTweener = null;
		[SerializeField] private ScrollRect _blockScrollRect = null;
		[SerializeField] private ScrollRectEnsureVisible _scrollRectEnsureVisible = null;
		[SerializeField] private UI_ScrollRectOcclusion _scrollRectOcclusion = null;
		[SerializeField] private RectTransform[] _previewPivots = null;

		[Inject] private readonly CoroutineManager _coroutineManager = null;
		[Inject] private readonly SignalBus _signalBus = null;

		private readonly List<UISymbolItem> _symbolItems = new List<UISymbolItem>();
		private readonly List<UIMagicItem> _magicItems = new List<UIMagicItem>();

		private void Awake()
		{
			_signalBus.Subscribe<CompleteImageSignal>(OnCompleteImage);

			// Selection-driven scrolling is wired up only if the tutorial is inactive at Awake.
			if (!TutorialManager.Activate)
			{
				_signalBus.Subscribe<SetSymbolSignal>(OnSetSymbolSignal);
			}
		}

		private IEnumerator Start()
		{
			// Waits a frame so child items exist before magic items are collected or the tutorial
			// scroll state is set.
			yield return null;

			if (TutorialManager.Activate)
			{
				yield return null;

				// In the tutorial, after a second frame, the strip snaps to its bottom-left scroll
				// position and the blocking scroll rect is turned on.
				_scrollRect.normalizedPosition = Vector2.zero;
				_blockScrollRect.enabled = true;
			}
			else
			{
				_magicItems.AddRange(GetComponentsInChildren<UIMagicItem>());
			}
		}

		public void SetSymbols(List<LayerSymbolItem> symbols)
		{
			_coroutineManager.StartCoroutine(SetSymbolsCoroutine(symbols));
		}

		private IEnumerator SetSymbolsCoroutine(List<LayerSymbolItem> symbols)
		{
			// Occlusion is cleared and its grid components re-enabled before the old items are
			// destroyed.
			if (_scrollRectOcclusion != null)
			{
				_scrollRectOcclusion.ClearItems();
				_scrollRectOcclusion.SetStatusGridComponents(true);
			}

			foreach (var si in _symbolItems)
			{
				Destroy(si.gameObject);
			}
			_symbolItems.Clear();

			for (var i = 0; i < symbols.Count; i++)
			{
				var si = Instantiate(_baseSymbolItem, _scrollRect.content);
				// Each item receives its index and the total count along with its symbol.
				si.SetSymbol(symbols[i], i, symbols.Count);
				si.gameObject.SetActive(true);

				_symbolItems.Add(si);
			}

			_positionTweener.Play(false, _coroutineManager);

			if (_scrollRectOcclusion != null)
			{
				// Waiting one frame lets layout place the new items before occlusion measures them
				// again.
				yield return null;
				_scrollRectOcclusion.ReInit();
			}
		}

		private void OnCompleteImage()
		{
			_positionTweener.Play(true, _coroutineManager);
		}

		private void OnSetSymbolSignal(SetSymbolSignal signal)
		{
			// Null or already completed symbols never trigger scrolling.
			if (signal.SymbolItem == null || signal.SymbolItem.IsComplete)
			{
				return;
			}

			// Symbol items are searched first; magic items serve as the fallback.
			var si = _symbolItems.FirstOrDefault(i => i.SymbolItem == signal.SymbolItem) as UIActionItem;
			if (si == null)
			{
				si = _magicItems.FirstOrDefault(i => i.SymbolItem == signal.SymbolItem) as UIActionItem;
			}

			if (si != null)
			{
				var itemPosition = si.transform.position;
				var viewportPosition = _scrollRect.viewport.InverseTransformPoint(itemPosition);

				var firstPosition = _scrollRect.viewport.InverseTransformPoint(_previewPivots.First().position);
				var lastPosition = _scrollRect.viewport.InverseTransformPoint(_previewPivots.Last().position);

				// Positions are compared as x in viewport space; for example, an item at x -300
				// with the first pivot at -250 counts as off the left edge.
				if (viewportPosition.x <= firstPosition.x || viewportPosition.x >= lastPosition.x)
				{
					RectTransform preview = null;

					if (viewportPosition.x <= firstPosition.x)
					{
						if (!signal.AutoSelect)
						{
							preview = _previewPivots.First();
						}
						else
						{
							// With auto-select on, a left overflow aligns to the middle pivot:
							// three pivots give index 1, and four give index 2.
							preview = _previewPivots.ElementAt(_previewPivots.Length / 2);
						}
					}
					else
					{
						// A right overflow always aligns to the last pivot.
						preview = _previewPivots.Last();
					}

					if (_scrollRectEnsureVisible != null && preview != null)
					{
						_scrollRectEnsureVisible.PreviewPivot = preview;
						_scrollRectEnsureVisible.ScrollToItem(si.transform as RectTransform, false);
					}
				}
			}
		}
	}
}
