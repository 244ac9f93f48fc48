/*
 * A scroll-snap banner that reports the result of a subscription purchase. Initialize binds its
 * canvas to the UI camera and makes the first initialized banner a static instance that survives
 * scene loads. It also subscribes to the purchase error and success signals. Each signal starts a
 * coroutine on the shared coroutine manager that waits one second, shows the matching panel, hides
 * the other and opens the banner. Opening and closing play the background tween and toggle the
 * blackout image through handlers hooked up in Awake.
 */
using Briralix.Ixvatec;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public class UISubscriptionResultBanner : UIScrollSnapBanner, IDisposable
    {
        #region public
        public const string PrefabName = "UISubscriptionResultBanner";
        #endregion

        #region protected
        [SerializeField] protected IUITweener _backgroundTweener;

        [SerializeField] protected GameObject _succcessfulPanel;
        [SerializeField] protected GameObject _errorPanel;

        [SerializeField] protected Button _errorButton;
        [SerializeField] protected Button _successfulButton;

        [Inject] protected readonly UIBlackoutImage _blur;
        [Inject] protected readonly UICamera _uiCamera;
        #endregion



        private static UISubscriptionResultBanner _instance;
        public static UISubscriptionResultBanner Instance
        {
            get
            {
                return _instance;
            }
        }



        #region protected
        protected override void Awake()
        {
            base.Awake();
            OpenBannerAction += OnOpenBanner;
            CloseBannerAction += OnCloseBanner;
            // Both result buttons send _backObject to the back-button manager, so pressing them
            // takes the same path as a back press for this banner.
            _errorButton.onClick.AddListener(() => _backButtonManager.OnClick(_backObject));
            _successfulButton.onClick.AddListener(() => _backButtonManager.OnClick(_backObject));
        }

        public override void Initialize()
        {
            base.Initialize();
            GetComponent<Canvas>().worldCamera = _uiCamera.Camera;
            // Only the first banner to initialize becomes Instance and persists across scenes, but
            // every banner still subscribes to the two signals below.
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
            }
            _signalBus.Subscribe<OnBuySubscriptionErrorSignal>(OnBuySubscriptionError);
            _signalBus.Subscribe<OnBuySubscriptionSuccessfulSignal>(OnBuySubscriptionSuccessful);
        }

        private void OnOpenBanner()
        {
            _backgroundTweener.Play(true, _coroutineManager);
            _blur.Activate();
        }

        private void OnCloseBanner()
        {
            _backgroundTweener.Play(false, _coroutineManager);
            _blur.Deactivate();
        }

        private void OnDestroy()
        {
            // Clearing the flag makes any later Dispose skip DisableWindow.
            _disableIfClose = false;
        }



        // IDisposable
        public virtual void Dispose()
        {
            if (_disableIfClose)
            {
                DisableWindow();
            }
        }



        protected virtual void OnBuySubscriptionError()
        {
            _coroutineManager.StartCoroutine(OnBuySubscriptionErrorCoroutine());
        }

        protected virtual IEnumerator OnBuySubscriptionErrorCoroutine()
        {
            // The panels change, and the banner opens, only after this one-second delay.
            yield return new WaitForSeconds(1f);

            _succcessfulPanel.SetActive(false);
            _errorPanel.SetActive(true);

            OnOpenClick();
        }

        protected virtual void OnBuySubscriptionSuccessful()
        {
            _coroutineManager.StartCoroutine(OnBuySubscriptionSuccessfulCoroutine());
        }

        protected virtual IEnumerator OnBuySubscriptionSuccessfulCoroutine()
        {
            yield return new WaitForSeconds(1f);

            // Exactly one panel is left active, and OnCloseClick reads that state to decide
            // whether to fire the purchase signal.
            _succcessfulPanel.SetActive(true);
            _errorPanel.SetActive(false);            

            OnOpenClick();
        }
        #endregion


        #region Buttons click
        protected override void OnBuySubscription()
        {
            // Replaces the base purchase behaviour: here it only clears local notifications.
            LocalPushesManager.ClearNotifications();
        }

        protected override void OnCloseClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.Click);
            base.OnCloseClick();
            // activeSelf is the panel's own flag, so it still reads true after the base close,
            // even if that close deactivates a parent object.
            if (_succcessfulPanel.activeSelf)
            {
                _signalBus.Fire<OnBuySubscriptionSignal>();
            }
        }
        #endregion
    }
}
