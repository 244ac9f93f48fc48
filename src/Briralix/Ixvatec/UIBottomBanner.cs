/*
 * Subscription banner that slides between an opened and a closed page of a vertical paginator and
 * lets the user pick one of several subscription items before buying. Awake turns paginator page
 * changes into the open and close actions, which register a back-button action and toggle the
 * blur. When IAP initializes, item titles and prices come from runtime overrides or store
 * metadata, and a default item is selected one frame later. Selecting an item swaps the items'
 * color tweeners, plays the gift tweeners when the first item is involved, and animates a selector
 * value toward the item's normalized position.
 */
using Briralix.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Zenject;
using Newtonsoft.Json;

namespace Briralix.Ixvatec
{
    public class UIBottomBanner : UIBannerManager
    {
        [SerializeField]
        protected VerticalScrollRectPaginator _paginator;
        [SerializeField]
        protected int _closedPage = 1;
        [SerializeField]
        protected int _openedPage = 0;
        [SerializeField]
        protected Button _buyButton;
        [SerializeField]
        protected GameObject _rectInGroup;
        [SerializeField]
        protected List<SubscriptionItem> _items;
        [SerializeField]
        protected float _selectorTweenerSpeed;
        [SerializeField]
        protected UIBlackoutImage _blur;
        [SerializeField]
        protected IUITweener _giftMaskTweener;
        [SerializeField]
        protected IUITweener[] _giftTweeners;

        [Inject]
        private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject]
        private readonly GameConfig _gameConfig;
        [Inject]
        private readonly CoroutineManager _coroutineManager;

        [Serializable]
        public class SubscriptionItem
        {
            [SerializeField]
            internal Text _titleText;
            [SerializeField]
            internal Text _priceText;
            [SerializeField]
            internal GameEnums.PaymentKeys _key;
            [SerializeField]
            internal Button _button;
            [SerializeField]
            private IUITweener[] _colorTweeners;

            /// <summary>
            /// Tweeners only play while the item's button is active in the hierarchy, so hidden
            /// items keep their current look.
            /// </summary>
            internal void SetStatus(bool status)
            {
                if(_button.gameObject.activeInHierarchy)
                {
                    foreach (var tweener in _colorTweeners)
                    {
                        tweener.Play(status);
                    }
                }
            }
        }

        protected SubscriptionItem _currentItem;
        /// <summary>
        /// Runs from 0 for the first item to 1 for the last, moved gradually by SetSelectorValue.
        /// </summary>
        protected float _currentSelectorValue;

		protected Coroutine _currentSelectorCoroutine;

        protected override void Awake()
        {
            base.Awake();
            OpenBannerAction += OnOpenBanner;
            CloseBannerAction += OnCloseBanner;
            _buyButton.onClick.AddListener(OnBuyButtonClick);
            // Opening fires when the first argument equals the opened page and the object is
            // active; closing fires only when the second argument equals it, so a change between
            // two other pages does nothing.
            _paginator.onPageChange += (x, y) =>
            {
                if (x == _openedPage && gameObject.activeInHierarchy)
                    OpenBannerAction();
                else if (y == _openedPage)
                    CloseBannerAction();
            };

            foreach (var item in _items)
            {
                // The foreach variable is a fresh variable on each pass, so each listener selects
                // its own item.
                item._button.onClick.AddListener(() =>
                {
                    AudioManager.PlayOneShot(GameEnums.Sounds.SELECT);
                    OnSelectItem(item);
                });
            }
        }

        public override void OpenBanner()
        {
            _paginator.ChangePage(_openedPage);
        }

        public override void CloseBanner()
        {
            _paginator.ChangePage(_closedPage);
        }

        protected virtual void OnBuyButtonClick()
        {
            // With nothing selected yet, the click is ignored.
            if (_currentItem != null)
            {
                BuySubscription(_currentItem._key, _id);
            }
        }

        protected override void OnIAPInitialize(bool active)
        {
            base.OnIAPInitialize(active);
            foreach (var item in _items)
            {
                var modifiedItem = _runtimeGameConfig.GetModifiedPaidItem(item._key);
                // A runtime override wins over store data; continue skips the store metadata for
                // that item.
                if (modifiedItem != null)
                {
                    item._titleText.text = modifiedItem.Title;
                    item._priceText.text = modifiedItem.Price;
                    // The localization key is used only when the override gives no title.
                    if (string.IsNullOrEmpty(modifiedItem.Title) && !string.IsNullOrEmpty(modifiedItem.Localization))
                    {
                        item._titleText.text = LocalizationManager.GetValue(modifiedItem.Localization);
                    }
                    continue;
                }

                ProductMetadata info = iapManager.GetProductInfo(item._key);
                // Store data is applied only when IAP is active and the product is known;
                // otherwise the texts keep what was set before.
                if (active && info != null)
                {
                    if (!string.IsNullOrEmpty(info.localizedTitle))
                    {
                        string localizedTitle = info.localizedTitle;

                        // Removes each parenthesized segment together with its surrounding
                        // whitespace, e.g. "Weekly (App)" becomes "Weekly".
                        System.Text.RegularExpressions.Regex regexPattern = new
                            System.Text.RegularExpressions.Regex(@"(\s*\(.*?\)\s*)");

                        if (regexPattern.IsMatch(localizedTitle))
                        {
                            localizedTitle = regexPattern.Replace(localizedTitle, string.Empty);
                        }

                        // If stripping leaves nothing, the previous title text stays.
                        if (!string.IsNullOrEmpty(localizedTitle))
                        {
                            item._titleText.text = localizedTitle;
                        }
                    }

                    item._priceText.text = info.localizedPriceString;
                }
            }
            // Start is an IEnumerator, so Unity also runs it as a coroutine on its own; a repeated
            // run picks the same item, and OnSelectItem returns early for it.
            _coroutineManager.StartCoroutine(Start());
        }

        protected virtual IEnumerator Start()
        {
            // Waits one frame before picking the default item.
            yield return null;
            // With more than one item the second becomes the default; with a single item, the
            // first.
            if (_items.Count > 1)
            {
                OnSelectItem(_items[1]);
            }
            else
            {
                OnSelectItem(_items[0]);
            }
        }

        protected override void SetSubscription(bool status)
        {
            base.SetSubscription(status);
            // A subscribed user no longer sees this group, and the blur is removed.
            _rectInGroup.SetActive(!status);
            if(status)
            {
                _blur.Deactivate();
            }
        }

        protected void OnOpenBanner()
        {
            // The back key pages the paginator back while the banner is open; OnCloseBanner
            // removes this action through the same _backObject.
            _backButtonManager.AddAction(() =>
            {
				_paginator.BackPoint();
			}, _backObject, 1);
            _blur.ActivateOnlyRaw();
        }

        protected void OnCloseBanner()
        {
            _backButtonManager.RemoveAction(_backObject);
            _blur.DeactivateOnlyRaw(false);
        }

        protected virtual void OnSelectItem(SubscriptionItem item)
        {
            if (item == _currentItem)
            {
                return;
            }
            if (_currentItem != null)
            {
                _currentItem.SetStatus(false);
            }
            // The mask plays when moving to or away from the first item; with no current item yet,
            // IndexOf(null) gives -1.
            if (_items.IndexOf(item) == 0 || _items.IndexOf(_currentItem) == 0)
            {
                _giftMaskTweener.Play(true, _coroutineManager);
            }
            foreach (var tweener in _giftTweeners)
            {
                // Gift tweeners play with true only while the first item is selected.
                tweener.Play(_items.IndexOf(item) == 0, _coroutineManager);
            }
            _currentItem = item;
            _currentItem.SetStatus(true);
            // The running animation is stopped first so two coroutines don't move the same value.
            if (_currentSelectorCoroutine != null)
            {
                _coroutineManager.StopCoroutine(_currentSelectorCoroutine);
            }
            // Target is index / (count - 1): with 3 items, index 1 gives 0.5 and index 2 gives
            // 1.0.
            _currentSelectorCoroutine = _coroutineManager.StartCoroutine(SetSelectorValue(1.0f * _items.IndexOf(item) / (_items.Count - 1)));
        }

        protected virtual IEnumerator SetSelectorValue(float finishValue)
        {
            // The direction is fixed once. The loop steps until the value passes the target, so it
            // ends up to one frame's step beyond it (e.g. speed 2 at 60 fps is about 0.033 per
            // frame).
            bool right = _currentSelectorValue < finishValue;
            while (right ? _currentSelectorValue <= finishValue : _currentSelectorValue >= finishValue)
            {
                if (right)
                {
                    _currentSelectorValue += Time.deltaTime * _selectorTweenerSpeed;
                }
                else
                {
                    _currentSelectorValue -= Time.deltaTime * _selectorTweenerSpeed;
                }
                yield return null;
            }
			// Cleared so OnSelectItem sees that no animation is running.
			_currentSelectorCoroutine = null;
        }
    }
}
