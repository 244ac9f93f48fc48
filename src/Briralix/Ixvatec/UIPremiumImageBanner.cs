/*
 * Holds the two callbacks of the current OpenBanner call until a button ends the banner. Each
 * handler copies the callbacks to locals before Close clears the fields. As a result, an ad or
 * subscription flow that finishes later still reaches the caller's callbacks, and opening the
 * banner again in the meantime can't swap them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    /// <summary>
    /// Offered for a premium picture without a subscription: a rewarded video opens it once, or (when asked for) the
    /// subscription banner.
    /// </summary>
    public class UIPremiumImageBanner : MonoBehaviour
    {
        [SerializeField] private Button _videoButton;
        [SerializeField] private Button _subscriptionButton;
        [SerializeField] private Button _closeButton;

        [Inject] private readonly AdsManager _adsManager;
        [Inject] private readonly UIPaidBannerManager _paidBanner;

        private Action _successCallback;
        private Action _closeCallback;

        private void Awake()
        {
            _videoButton.onClick.AddListener(OnVideoClick);
            _subscriptionButton.onClick.AddListener(OnSubscriptionClick);
            _closeButton.onClick.AddListener(OnCloseClick);
            gameObject.SetActive(false);
        }

        public void OpenBanner(string imageId, ImageModel image, bool subscription, Action successCallback, Action closeCallback = null)
        {
            _successCallback = successCallback;
            _closeCallback = closeCallback;
            _subscriptionButton.gameObject.SetActive(subscription);
            gameObject.SetActive(true);
            // A null image is logged as not daily.
            AnalyticsManager.LogOpenPremiumImageBanner(imageId, image != null && image.Daily);
        }

        private void OnVideoClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.Buttons);
            var success = _successCallback;
            var close = _closeCallback;
            Close();
            // The ad starts after the banner is hidden and its fields are cleared, and it uses the
            // copied callbacks.
            _adsManager.PlayRewardAd(() => success.SafeInvoke(), () => close.SafeInvoke());
        }

        private void OnSubscriptionClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.Buttons);
            var success = _successCallback;
            var close = _closeCallback;
            Close();
            // A true result from the paid banner counts as success; any other result counts as a
            // close.
            _paidBanner.OpenBanner(result =>
            {
                if (result)
                {
                    success.SafeInvoke();
                }
                else
                {
                    close.SafeInvoke();
                }
            }, GameEnums.BannerPlacements.premium_image);
        }

        private void OnCloseClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.Click);
            var close = _closeCallback;
            Close();
            // Close runs before the callback, so a callback that reopens the banner sets fresh
            // callbacks that are not then cleared.
            close.SafeInvoke();
        }

        private void Close()
        {
            _successCallback = null;
            _closeCallback = null;
            gameObject.SetActive(false);
        }
    }
}
