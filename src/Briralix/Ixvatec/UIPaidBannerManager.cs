/*
 * Runs a persistent set of paid subscription banners on top of a scroll-snap banner base. It wires
 * each listed banner's close and buy actions, chooses which banner to show, and opens it through
 * the protected OpenBanner overload. That overload hides the other listed banners, activates the
 * chosen one and stores a close callback. OnOpenBanner and OnCloseBanner are hooked to the base's
 * open and close actions and toggle the blur and the _opened flag. The stored callback fires at
 * most once: with true after a purchase, or with false on close. The random banner choice is
 * cached until the app resumes after more than an hour away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
    /// <summary>
    /// Holds a banner model and exposes its values. Initialize must run before Name or ShowDuration
    /// is read, since both read _bannerItem.
    /// </summary>
    public abstract class IBannerBase : MonoBehaviour
    {
        protected TopBannersModel.TopBannerModel _bannerItem;
        public string Name => _bannerItem.Name;
        public float ShowDuration => _bannerItem.ShowDuration;

        public void Initialize(TopBannersModel.TopBannerModel bannerItem)
        {
            // Assigned before OnInitialize so that subclasses can read the model inside it.
            _bannerItem = bannerItem;
            OnInitialize();
        }

        protected abstract void OnInitialize();
    }

    public class UIPaidBannerManager : UIScrollSnapBanner, IDisposable
    {
        public const string PrefabName = "UIPaidBanner";
        private static UIPaidBannerManager _instance;
        public static UIPaidBannerManager Instance { get { return _instance; } }

        [SerializeField] private List<UIPaidBanner> _banners;
        [SerializeField] private List<UIPaidBanner> _otherBanners;
        [SerializeField] private UIPaidBanner _specialBanners;
        [SerializeField] private UIPaidBanner _unlimitedBoosterBanner;
        [SerializeField] private UIPaidBanner _afterGdprBanner;

        [Inject] private readonly UIBlackoutImage _blur;
        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject] private readonly GameConfig _gameConfig;
        [Inject] private readonly UICamera _uiCamera;

        private Action<bool> _closeCallback;
        private UIPaidBanner _lastOpenBanner;
        private bool _opened;
        /// <summary>
        /// Starts true so the first GetRandomBannerIndex call makes a pick; after that the pick is
        /// reused until this flag is set again.
        /// </summary>
        private bool _randomizeIndex = true;
        private int _randomBannerIndex;
        /// <summary>
        /// UTC time of the last pause, compared on resume.
        /// </summary>
        protected DateTime _pauseDateTime;

        protected override void Awake()
        {
            base.Awake();

            // Every banner in both lists starts disabled, and its close button plays a click and
            // closes the manager. The special, booster and after-GDPR fields are not set up here
            // unless they also appear in a list.
            foreach (var banner in _banners)
            {
                InitializeBanner(banner);
            }

            foreach (var banner in _otherBanners)
            {
                InitializeBanner(banner);
            }

            OpenBannerAction += OnOpenBanner;
            CloseBannerAction += OnCloseBanner;

            _signalBus.Subscribe<OnBuySubscriptionCancelSignal>(OnBuySubscriptionCancel);
        }

        private void InitializeBanner(UIPaidBanner banner)
        {
            banner.DisableWindow();
            banner.SetCloseCallback(() =>
            {
                AudioManager.PlayOneShot(GameEnums.Sounds.Click);
                CloseBanner();
            });
            banner.SetBuyAction(BuySubscription);
        }

        public override void Initialize()
        {
            base.Initialize();
            GetComponent<Canvas>().worldCamera = _uiCamera.Camera;

            // Only the first instance becomes the singleton and survives scene loads; the one-time
            // after-GDPR check runs only for that instance.
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
            if (_runtimeGameConfig.UserData.AppVersion == Application.version &&
                TutorialManager.Activate &&
                _runtimeGameConfig.Configs.GetShowBannerAfterGdpr &&
                iapManager.NonSubscriptions() &&
                !UserPrefsManager.GetBoolean(GameEnums.UserPrefsKeys.is_banner_after_gdpr, false))
            {
                // The pref is saved before opening, so this path never shows the banner a second
                // time.
                UserPrefsManager.SetBoolean(GameEnums.UserPrefsKeys.is_banner_after_gdpr, true, true);
                OpenAfterGdprBanner(_ => { }, GameEnums.BannerPlacements.after_gdpr);

                // Returning skips the default-product branch below.
                return;
            }
            }

            // For any other call, a configured default payment product opens the after-GDPR banner
            // with an empty callback.
            if (IAPNativeManager.DefaultProduct != GameEnums.PaymentKeys.none)
            {
                OpenAfterGdprBanner(_ => { }, GameEnums.BannerPlacements.after_gdpr);
            }
        }

        public void Dispose()
        {
            CloseBanner();
            // The window is disabled only when _disableIfClose is set; otherwise closing alone is
            // done.
            if (_disableIfClose)
                DisableWindow();
        }

        public void OpenBanner(Action<bool> closeCallback, GameEnums.BannerPlacements placement)
        {
            OpenBanner(_banners[GetRandomBannerIndex()], closeCallback, placement);
        }

        /// <summary>
        /// Looks up a banner by GameObject name, searching _banners before _otherBanners, and takes
        /// the first match. An unknown id falls back to a random banner.
        /// </summary>
        public virtual void OpenBanner(string bannerId, Action<bool> closeCallback, GameEnums.BannerPlacements placement)
        {
            if (_banners.Any(i => i.name == bannerId))
            {
                OpenBanner(_banners.Find(i => i.name == bannerId), closeCallback, placement);
                
                return;
            }

            if (_otherBanners.Any(i => i.name == bannerId))
            {
                OpenBanner(_otherBanners.Find(i => i.name == bannerId), closeCallback, placement);
                
                return;
            }
            
            OpenBanner(closeCallback, placement);
        }

        public void OpenSpecialBanner(Action<bool> closeCallback, GameEnums.BannerPlacements placement)
        {
            OpenBanner(_specialBanners, closeCallback, placement);
        }

        public void OpenUnlimitedBoostersBanner(Action<bool> closeCallback, GameEnums.BannerPlacements placement)
        {
            OpenBanner(_unlimitedBoosterBanner, closeCallback, placement);
        }

        public void OpenAfterGdprBanner(Action<bool> closeCallback, GameEnums.BannerPlacements placement)
        {
            OpenBanner(_afterGdprBanner, closeCallback, placement);
        }

        protected virtual void OpenBanner(UIPaidBanner paidBanner, Action<bool> closeCallback, GameEnums.BannerPlacements placement)
        {
            // While a banner is open, new requests are dropped, including their callbacks, so the
            // current banner and its callback stay in place.
            if (_opened) return;
            _placement = placement;
            foreach (var banner in _banners)
            {
                if (banner != paidBanner)
                {
                    banner.DisableWindow();
                }
            }
            
            foreach (var banner in _otherBanners)
            {
                if (banner != paidBanner)
                {
                    banner.DisableWindow();
                }
            }

            _lastOpenBanner = paidBanner;
            _id = paidBanner.ActivateBanner(iapManager.NonSubscriptions(), _coroutineManager);
            _closeCallback = closeCallback;

            base.OpenBanner();
        }

        /// <summary>
        /// After IAP setup, each listed banner receives store data with the same status;
        /// InitializeStoreDataBanner skips null entries.
        /// </summary>
        protected override void OnIAPInitialize(bool status)
        {
            base.OnIAPInitialize(status);
            foreach (var banner in _banners)
            {
                InitializeStoreDataBanner(banner, status);
            }
            
            foreach (var banner in _otherBanners)
            {
                InitializeStoreDataBanner(banner, status);
            }
        }

        protected virtual void InitializeStoreDataBanner(UIPaidBanner banner, bool active)
        {
            if (banner != null)
            {
                banner.InitializeStoreDataBanner(_gameConfig, _runtimeGameConfig, iapManager, active);
            }
        }

        protected override void OnBuySubscription()
        {
            if (_closeCallback != null)
            {
                // The callback is cleared after it runs so that the close that follows a purchase
                // does not call it again with false.
                _closeCallback(true);
                _closeCallback = null;
            }
            
            base.OnBuySubscription();
        }

        /// <summary>
        /// Runs the callback with false only if a purchase has not already used it. With the remote
        /// flag use_queue_paid_items on, it refreshes modified paid items and reruns the IAP
        /// initialize step with the stored status.
        /// </summary>
        private void OnCloseBanner()
        {
            _opened = false;
            if (_lastOpenBanner != null)
                _lastOpenBanner.CloseWindow();

            _blur.Deactivate();

            if (_closeCallback != null)
            {
                _closeCallback(false);
                _closeCallback = null;
            }
            
            if (_gameConfig.GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.use_queue_paid_items, false))
            {
                RuntimeGameConfig.UpdateModifiedPaidItems();
                iapManager.OnIapInitialize(_iapInitialized);
            } 
        }

        private void OnOpenBanner()
        {
            _opened = true;
            if (_lastOpenBanner != null)
                _lastOpenBanner.OpenWindow();

            _blur.Activate();
        }

        private void OnBuySubscriptionCancel()
        {
            // Closes only when the open banner opts in through CloseIfSubscriptionCancel.
            if (_lastOpenBanner != null && _lastOpenBanner.CloseIfSubscriptionCancel)
            {
                CloseBanner();
            }
        }

        /// <summary>
        /// Picks uniformly among the allowed banners and maps the pick back to its index in
        /// _banners. Example: with 4 banners, banner 1 multi-button and the disable flag on, the
        /// candidates are 0, 2 and 3. Random.Range(0,3) then returns, say, 1, which is banner 2, so
        /// the result is 2. At least one banner must pass the filters, because ElementAt on an
        /// empty sequence throws.
        /// </summary>
        private int GetRandomBannerIndex()
        {
            // Debug builds pick again on every call; other builds pick only when _randomizeIndex
            // is set.
            if (DebugModeManager.isDebugBuild || _randomizeIndex)
            {
                // The filters stack lazily and are evaluated by Count and ElementAt.
                var availableIndexes = _banners.Where(_ => true);
                if (_gameConfig.GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.disable_three_button_banners, false))
                {
                    availableIndexes = availableIndexes.Where(i => !i.IsMultiButtons);
                }
            
                if (!iapManager.NonSubscriptions())
                {
                    availableIndexes = availableIndexes.Where(i => !i.IsFree);
                }
            
                _randomBannerIndex = UnityEngine.Random.Range(0, availableIndexes.Count());
                _randomBannerIndex = _banners.IndexOf(availableIndexes.ElementAt(_randomBannerIndex));
                _randomizeIndex = false;
            }

            return _randomBannerIndex;
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                // Resuming after more than an hour away forces a new random pick. The open banner
                // then decides, from the pause time, whether it should close.
                if (DateTime.UtcNow - _pauseDateTime > TimeSpan.FromHours(1))
                {
                    _randomizeIndex = true;
                }
                if (_lastOpenBanner != null && _lastOpenBanner
                        .CloseIfUnpauseApplication(_pauseDateTime))
                {
                    CloseBanner();
                }
            }
            else
            {
                _pauseDateTime = DateTime.UtcNow;
            }
        }
    }
}
