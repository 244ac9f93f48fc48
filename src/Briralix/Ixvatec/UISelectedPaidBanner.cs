/*
 * Paid banner where the user picks one product among several buy buttons, with a scroll-snap
 * selector and a single shared buy button. Awake hooks each button to OnSetCurrentItem and makes
 * sure the default product exists among the buttons. On activation, a native default product
 * replaces the default if exactly one visible button matches it, and the selection is then
 * applied. The shared buy button reads _currentItem at click time, so it buys whatever is selected
 * then.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using System;

namespace Briralix.Ixvatec
{
    public class UISelectedPaidBanner : UIPaidBanner
    {
        [SerializeField]
        protected UIPaidBannerBuyButton _buyButton;
        [SerializeField]
        protected ScrollSnapBase _selectorScrollSnap;
        [SerializeField]
        protected GameEnums.PaymentKeys _defaultItem;

        private GameEnums.PaymentKeys _currentItem;

        protected override void Awake()
        {
            base.Awake();
            foreach (var button in Buttons)
            {
                button.SetAction(OnSetCurrentItem, name);
            }

            // If no button carries the configured default key, the middle button is used: with 5
            // buttons, index 5/2 = 2.
            if (Buttons.All(i => i.Key != _defaultItem))
            {
                _defaultItem = Buttons[Buttons.Count / 2].Key;
            }
            _currentItem = _defaultItem;
            SetCloseCallback(LogCloseClick);
        }

        protected virtual void LogCloseClick()
        {
            AnalyticsManager.LogSkipPaidBanner(gameObject.name);
        }

        public void CheckNativeDefaultItem(List<UIPaidBannerBuyButton> activeButtons)
        {
            var nativeDefaultProductKey = IAPNativeManager.DefaultProduct;
            // Only a single matching visible button adopts the native default; with none or
            // several, the current default is kept if visible, otherwise the middle visible button
            // is used.
            var nativeDefaultProductsCount = activeButtons.Count(i => i.Key == nativeDefaultProductKey);
            if(nativeDefaultProductsCount == 1)
            {
                _defaultItem = nativeDefaultProductKey;
            }
            else if(activeButtons.All(i => i.Key != _defaultItem))
            {
                _defaultItem = activeButtons[activeButtons.Count / 2].Key;
            }

            // The native default is reset to none after every check, so it affects one activation
            // only.
            IAPNativeManager.DefaultProduct = GameEnums.PaymentKeys.none;
        }

        public override string ActivateBanner(bool nonSubscriptions, CoroutineManager coroutineManager)
        {
            base.ActivateBanner(nonSubscriptions, coroutineManager);

            var activeButtons = Buttons.Where(i => i.gameObject.activeSelf).ToList();
            CheckNativeDefaultItem(activeButtons);
            // Awake already set _currentItem to the default, so this call changes nothing unless
            // the default moved.
            OnSetCurrentItem(_defaultItem, name);
            return name;
        }

        public override void SetBuyAction(Action<GameEnums.PaymentKeys, string> callback)
        {
            _buyButton.SetAction(()=> callback(_currentItem, name));
            SetDescriptionText();
        }

        public override void InitializeStoreDataBanner(GameConfig gameConfig, RuntimeGameConfig runtimeGameConfig, IAPManager iapManager, bool active)
        {
            base.InitializeStoreDataBanner(gameConfig, runtimeGameConfig, iapManager, active);
            _buyButton.SetStatus(active);
        }

        protected virtual void OnSetCurrentItem(GameEnums.PaymentKeys key, string bannerName)
        {
            if (_currentItem != key)
            {
                var activeButtons = Buttons.Where(i => i.gameObject.activeSelf).ToList();
                // Scroll-snap pages run in reverse order of the visible buttons: with 4 visible
                // buttons, the one at index 0 maps to page 3.
                _selectorScrollSnap.ChangePage(activeButtons.Count - 1 - activeButtons.IndexOf(Buttons.First(i => i.Key == key)));
                // Only the newly chosen button and the previous one are toggled; every button here
                // is expected to be a UISelectedBannerPaidBuyButton.
                foreach (var buyButton in Buttons)
                {
                    if (buyButton.Key == key)
                    {
                        ((UISelectedBannerPaidBuyButton)buyButton).SetActive(true, _coroutineManager);
                        continue;
                    }
                    if (buyButton.Key == _currentItem)
                    {
                        ((UISelectedBannerPaidBuyButton)buyButton).SetActive(false, _coroutineManager);
                        continue;
                    }
                }
                _currentItem = key;
            }
        }
    }
}
