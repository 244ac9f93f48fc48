/*
 * Runs one paid-offer banner: its buy buttons, its close button and a description listing each
 * offer's title and price. InitializeStoreDataBanner fills each button from a modified item in the
 * runtime config or, failing that, from the store's product data. It also records a "title -
 * price" line per payment key, and both it and SetBuyAction rebuild the description from those
 * lines. ActivateBanner chooses which buttons show and returns the banner's name, which
 * SetBuyAction also hands to each button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Briralix.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Briralix.Ixvatec
{
    public class UIPaidBanner : MonoBehaviour
    {
        [SerializeField] protected Button _closeButton;
        [SerializeField] protected List<UIPaidBannerBuyButton> _buttons;
        [SerializeField] protected Text _descriptionText;
        [SerializeField] private bool _closeIfSubscriptionCancel;
        /// <summary>
        /// Zero or below turns off closing on resume.
        /// </summary>
        [SerializeField] private float _closeIfUnpauseMinutes;

        protected CoroutineManager _coroutineManager;

        private readonly Dictionary<GameEnums.PaymentKeys, string> _descriptions = new Dictionary<GameEnums.PaymentKeys, string>();

        protected List<UIPaidBannerBuyButton> Buttons => _buttons;
        public bool CloseIfSubscriptionCancel => _closeIfSubscriptionCancel;
        public bool IsMultiButtons => Buttons.Count > 1;
        public bool IsFree => Buttons.Any(i => i is UISelectedBannerFreeBuyButton);

        protected virtual void Awake()
        {
        }

        public void OpenWindow()
        {
            gameObject.SetActive(true);
        }

        public void CloseWindow()
        {
            gameObject.SetActive(false);
        }

        public void DisableWindow()
        {
            gameObject.SetActive(false);
        }

        public bool CloseIfUnpauseApplication(DateTime pauseDateTime)
        {
            // True only when the setting is positive and more than that many minutes have passed:
            // a setting of 5 and a pause 6 minutes ago gives true. pauseDateTime must be UTC,
            // since it is compared with DateTime.UtcNow.
            return _closeIfUnpauseMinutes > 0 && DateTime.UtcNow - pauseDateTime > TimeSpan.FromMinutes(_closeIfUnpauseMinutes);
        }

        public virtual void SetCloseCallback(UnityAction callback)
        {
            _closeButton.onClick.AddListener(callback);
        }

        public virtual void SetBuyAction(Action<GameEnums.PaymentKeys, string> callback)
        {
            foreach (var button in Buttons)
            {
                button.SetAction(callback, name);
            }
            SetDescriptionText();
        }

        public virtual string ActivateBanner(bool nonSubscriptions, CoroutineManager coroutineManager)
        {
            _coroutineManager = coroutineManager;
            foreach (var button in Buttons)
            {
                // Free buttons show only when nonSubscriptions is true; other buttons show either
                // way.
                button.gameObject.SetActive(nonSubscriptions || !(button is UISelectedBannerFreeBuyButton));
                button.CheckPlatform();
            }
            return name;
        }

        public virtual void InitializeStoreDataBanner(GameConfig gameConfig, RuntimeGameConfig runtimeGameConfig, IAPManager iapManager, bool active)
        {
            foreach (var button in Buttons)
            {
                var item = runtimeGameConfig.GetModifiedPaidItem(button.Key);
                if (item != null)
                {
                    // An empty title that has a localization key is looked up; otherwise the title
                    // is used as given, even if empty.
                    var title = string.IsNullOrEmpty(item.Title) && !string.IsNullOrEmpty(item.Localization)
                        ? LocalizationManager.GetValue(item.Localization)
                        : item.Title;
                    SetStoreData(button, title, item.Price);
                }
                else
                {
                    ProductMetadata info = iapManager.GetProductInfo(button.Key);
                    // Store data is applied only when active and product info exists; otherwise
                    // the button keeps its previous name and price.
                    if (active && info != null)
                    {
                        // Strips any parenthesised part and its surrounding whitespace, so "Gold
                        // (Extra)" becomes "Gold".
                        SetStoreData(button, Regex.Replace(info.localizedTitle ?? string.Empty, @"(\s*\(.*?\)\s*)", string.Empty), info.localizedPriceString);
                    }
                }
                button.SetStatus(active);
            }
            SetDescriptionText();
        }

        private void SetStoreData(UIPaidBannerBuyButton button, string title, string price)
        {
            button.SetName(title);
            button.SetPrice(price);
            _descriptions[button.Key] = title + " - " + price;
        }

        protected void SetDescriptionText()
        {
            // Lines follow the button order and skip buttons that have no store data. Distinct
            // drops a line that repeats.
            _descriptionText.text = string.Join("\n", Buttons
                .Where(i => _descriptions.ContainsKey(i.Key))
                .Select(i => _descriptions[i.Key])
                .Distinct());
        }
    }
}
