/*
 * A palette button for one LayerSymbolItem: clicking it fires SetSymbolSignal with its item, and
 * every subscribed item then grows if it holds that instance or shrinks otherwise, scaling the
 * size captured in Awake. SetSymbol must run before anything reacts, since it stores the symbol
 * and subscribes; items created without injection inject themselves from the SceneContext there.
 * Size changes snap until a PlayViewerTweenSignal marked Full arrives, and animate afterwards.
 * LastColor keeps the colour of the last chosen Symbol-type item, which UIBusterAddMenu sends to
 * analytics.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    [RequireComponent(typeof(Button))]
    public class UIActionItem : MonoBehaviour
    {
        /// <summary>
        /// Shared by all items: hex RGB without '#', e.g. pure red gives "FF0000"; null until a
        /// Symbol-type item is chosen.
        /// </summary>
        public static string LastColor;

        [Inject] protected readonly GameConfig _gameConfig;
        [Inject] protected readonly TutorialManager _tutorialManager;
        [Inject] protected readonly CoroutineManager _coroutineManager;
        [Inject] protected readonly SignalBus _signalBus;

        protected LayerSymbolItem _symbol;
        protected RectTransform _rectTransform;
        /// <summary>
        /// True until a full PlayViewerTweenSignal; while true, OnSetSymbol resizes instantly.
        /// </summary>
        protected bool _firstStart = true;

        /// <summary>
        /// The base layout size captured once in Awake; scales multiply it rather than the current
        /// size, so repeated selections never compound.
        /// </summary>
        private Vector2 _size;
        private Coroutine _scaleCoroutine;

        public LayerSymbolItem SymbolItem => _symbol;

        protected virtual void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _size = _rectTransform.sizeDelta;
            GetComponent<Button>().onClick.AddListener(SelectSymbol);
        }

        public virtual void SetSymbol(LayerSymbolItem symbol, int index, int count = 1)
        {
            // Items instantiated outside the container have null injected fields; injecting
            // through the scene's SceneContext fills them before the subscriptions below.
            if (_signalBus == null)
            {
                FindObjectOfType<SceneContext>().Container.Inject(this);
            }

            _symbol = symbol;
            _signalBus.Subscribe<SetSymbolSignal>(OnSetSymbolSignal);
            _signalBus.Subscribe<PlayViewerTweenSignal>(PlayViewerTween);
        }

        protected virtual void SelectSymbol()
        {
            // CanUseChecker travels with the signal as a gate; the base one runs the action at
            // once, and subclasses may override it to run it only conditionally.
            _signalBus.Fire(new SetSymbolSignal(_symbol, CanUseChecker, false));
        }

        protected virtual void CanUseChecker(Action action)
        {
            action();
        }

        private void OnSetSymbolSignal(SetSymbolSignal signal)
        {
            OnSetSymbol(signal.SymbolItem);
        }

        protected virtual void OnSetSymbol(LayerSymbolItem symbol)
        {
            // Identity comparison: only the same instance counts as selected, not an equal one.
            var selected = ReferenceEquals(symbol, _symbol);
            if (selected && _symbol.ItemType == GameEnums.SymbolItems.Symbol)
            {
                LastColor = ColorUtility.ToHtmlStringRGB(_symbol.Color);
            }

            // Every item reacts: the chosen one takes UISymbolEnabledSize and the rest
            // UISymbolDisabledSize. Speed 10 makes the lerp last about 0.1 s.
            OnScaleSymbolItem(selected ? _gameConfig.UISymbolEnabledSize : _gameConfig.UISymbolDisabledSize, _firstStart, 10f);
        }

        protected virtual void PlayViewerTween(PlayViewerTweenSignal signal)
        {
            if (signal.Full)
            {
                _firstStart = false;
            }
        }

        protected void OnScaleSymbolItem(Vector2 scale, bool immediately, float speed)
        {
            // Stops a running animation so that two coroutines never fight over sizeDelta.
            if (_scaleCoroutine != null)
            {
                StopCoroutine(_scaleCoroutine);
                _scaleCoroutine = null;
            }

            // Component-wise product, e.g. base 100x100 times (1.2, 1.2) gives 120x120.
            var target = Vector2.Scale(_size, scale);
            // Unity cannot start a coroutine on an inactive object, so inactive items snap to the
            // target.
            if (immediately || !gameObject.activeInHierarchy)
            {
                _rectTransform.sizeDelta = target;
            }
            else
            {
                _scaleCoroutine = StartCoroutine(ScaleCoroutine(target, speed));
            }
        }

        private IEnumerator ScaleCoroutine(Vector2 target, float speed)
        {
            // Starts from the current size, so an interrupted animation continues without a jump.
            var start = _rectTransform.sizeDelta;
            for (var t = 0f; t < 1f; t += Time.deltaTime * speed)
            {
                _rectTransform.sizeDelta = Vector2.Lerp(start, target, t);
                yield return null;
            }

            // The loop stops with t just short of 1, so the exact target is set here.
            _rectTransform.sizeDelta = target;
            _scaleCoroutine = null;
        }

        protected virtual void OnDestroy()
        {
            // Only items that received a non-null symbol through SetSymbol have subscribed.
            if (_signalBus != null && _symbol != null)
            {
                _signalBus.TryUnsubscribe<SetSymbolSignal>(OnSetSymbolSignal);
                _signalBus.TryUnsubscribe<PlayViewerTweenSignal>(PlayViewerTween);
            }
        }
    }
}
