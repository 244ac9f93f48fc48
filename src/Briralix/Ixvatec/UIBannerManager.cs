/*
 * Base for subscription banners: subclasses supply OpenBanner and CloseBanner, and they react
 * through SetSubscription, which receives whether a subscription is owned. Awake subscribes to two
 * signals, so the SignalBus must be injected by then. When IAP initialization reports, the
 * initialization flag is stored and the subscription state is re-read. When a purchase is
 * signalled, the state is re-read and the banner closes. BuySubscription logs the tap and then
 * asks IAPManager to buy the product.
 */
using System;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
    public abstract class UIBannerManager : MonoBehaviour
    {
        [Inject] protected readonly IAPManager iapManager;
        [Inject] protected readonly SignalBus _signalBus;
        [Inject] protected readonly BackButtonManager _backButtonManager;

        protected readonly object _backObject = new object();
        protected string _id;
        protected bool _iapInitialized;

        public Action OpenBannerAction;
        public Action CloseBannerAction;

        protected virtual void Awake()
        {
            _id = gameObject.name;
            _signalBus.Subscribe<IAPInitializeSignal>(OnIAPInitialize);
            _signalBus.Subscribe<OnBuySubscriptionSignal>(OnBuySubscription);
        }

        public abstract void OpenBanner();

        public abstract void CloseBanner();

        public void BuySubscription(GameEnums.PaymentKeys key, string id)
        {
            AnalyticsManager.LogSubscrTapped(key.ToString(), id);
            iapManager.BuyProduct(key);
        }

        private void OnIAPInitialize(IAPInitializeSignal signal)
        {
            OnIAPInitialize(signal.IsComplete);
        }

        protected virtual void OnIAPInitialize(bool status)
        {
            _iapInitialized = status;
            // Subscription state is re-read even when initialization reports failure.
            SetSubscription(iapManager.HasSubscription());
        }

        protected virtual void SetSubscription(bool status)
        {
        }

        protected virtual void OnBuySubscription()
        {
            SetSubscription(iapManager.HasSubscription());
            // A purchase always closes the banner after the state is pushed to the subclass.
            CloseBanner();
        }
    }
}
