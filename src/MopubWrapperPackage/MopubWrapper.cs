/*
 * Runs one persistent MonoBehaviour that initializes the MoPub Android SDK from a MopubSettings
 * asset and manages one banner, one interstitial and one rewarded-video ad unit. Static Init
 * creates the object, and its OnEnable subscribes to MoPubManager events before the SDK starts, so
 * the initialized callback reaches UpdateAdsState. UpdateAdsState requests ads only once the SDK
 * is ready and consent allows it. Per-unit requested and loaded flags, seeded in Init, stop
 * duplicate requests; the load, fail, show, dismiss and expire handlers clear them and re-request
 * ads. Interstitials are also gated by a start delay and an interval, and callers get results
 * through public Action fields and per-show callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MopubWrapperPackage
{
    public class MopubWrapper : MonoBehaviour
    {
        /// <summary>
        /// Set by static Init and stays null until then.
        /// </summary>
        public static MopubWrapper Instance { get; private set; }
        /// <summary>
        /// Becomes true only in OnSdkInitializedEvent. Until then UpdateAdsState only destroys the
        /// banner, and HasInterstitial and HasRewarded return false.
        /// </summary>
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Starts from the settings default and is updated by ShowBanner and HideBanner. A banner
        /// that loads while it is true is hidden at once.
        /// </summary>
        public bool IsBannerHidden { get; private set; }
        /// <summary>
        /// True when settings do not require waiting for consent, or when the SDK's current status
        /// is Consented or PotentialWhitelist. Any other status, with waiting switched on, keeps
        /// ads off.
        /// </summary>
        public bool ConsentEnabled
        {
            get
            {
                return !m_mopubSettings.WaitConsentBeforeRequestAds || MoPubAndroid.CurrentConsentStatus == MoPubBase.Consent.Status.Consented || MoPubAndroid.CurrentConsentStatus == MoPubBase.Consent.Status.PotentialWhitelist;
            }
        }

        public MopubSettings MopubSettings => m_mopubSettings;
        /// <summary>
        /// Seconds after the latest RequestAds before an interstitial may show; CanShowInterstitial
        /// truncates it to whole seconds.
        /// </summary>
        public float StartInterstitialDelay { get { return m_startInterstitialDelay; } set { m_startInterstitialDelay = value; } }
        /// <summary>
        /// Minimum seconds between an interstitial dismissal and the next show, also truncated to
        /// whole seconds.
        /// </summary>
        public float InterstitialInterval { get { return m_interstitialInterval; } set { m_interstitialInterval = value; } }

        private MopubSettings m_mopubSettings;

        /// <summary>
        /// Keyed by ad unit ID and seeded in Init; reads use the indexer, so an ID not seeded there
        /// throws KeyNotFoundException. The value is true while a load is pending, so
        /// RequestInterstitial and RequestReward skip duplicates.
        /// </summary>
        private Dictionary<string, bool> m_adUnitToRequestedMapping = new Dictionary<string, bool>();
        /// <summary>
        /// Set when a unit loads, and cleared on fail, show, dismiss, close or expire.
        /// </summary>
        private Dictionary<string, bool> m_adUnitToLoadedMapping = new Dictionary<string, bool>();
        /// <summary>
        /// Only the banner key is used. It turns true when a banner loads and gates
        /// EnableBannerRefresh.
        /// </summary>
        private Dictionary<string, bool> m_adUnitToShownMapping = new Dictionary<string, bool>();

        /// <summary>
        /// Callbacks registered by the last Show call for each unit. They are seeded with null, so
        /// the dismiss and close handlers' null-conditional calls do nothing before any show.
        /// </summary>
        private Dictionary<string, CallbacksData> m_adUnitCallbacksMapping = new Dictionary<string, CallbacksData>();

        /// <summary>
        /// Each flag is set once and never reset, so FirstBannerLoaded and FirstBannerShown fire at
        /// most once per run.
        /// </summary>
        private bool m_firstBanner = false;
        private bool m_firstBannerShown = false;

        /// <summary>
        /// Changed only through ChangeAdsPermissions; all ad types start enabled.
        /// </summary>
        private bool m_enableBanners = true;
        private bool m_enableInterstitials = true;
        private bool m_enableRewardedVideos = true;

        /// <summary>
        /// Stamped by each RequestAds call; the first-banner delay and the start interstitial delay
        /// count from it.
        /// </summary>
        private DateTime m_requestAdsTime = DateTime.MinValue;

        private float m_startInterstitialDelay = 0 * 60f;
        private float m_interstitialInterval = 30f;
        /// <summary>
        /// MinValue until the first interstitial is dismissed, so the interval check passes for the
        /// first show.
        /// </summary>
        private DateTime m_lastInterstitialTime = DateTime.MinValue;

        #region Events
        /// <summary>
        /// Receive the seconds since the latest RequestAds, rounded to one decimal.
        /// </summary>
        public Action<float> FirstBannerLoaded;
        public Action<float> FirstBannerShown;

        public Action BannerLoaded;
        public Action BannerShown;

        public Action InterstitialLoaded;
        public Action InterstitialExpired;
        public Action InterstitialShown;
        public Action InterstitialClosed;

        public Action RewardedVideoLoaded;
        public Action RewardedVideoExpired;
        public Action RewardedVideoShown;
        public Action RewardedVideoClosed;
        #endregion

        #region Mopub events handlers
        /// <summary>
        /// Subscribing here means that when static Init adds this component, the handlers are
        /// attached before InitializeSdk runs, so the initialized event is not missed. OnDisable
        /// removes the same set.
        /// </summary>
        private void OnEnable()
        {
            MoPubManager.OnSdkInitializedEvent += OnSdkInitializedEvent;

            MoPubManager.OnConsentStatusChangedEvent += OnConsentStatusChangedEvent;
            MoPubManager.OnConsentDialogLoadedEvent += OnConsentDialogLoadedEvent;
            MoPubManager.OnConsentDialogFailedEvent += OnConsentDialogFailedEvent;
            MoPubManager.OnConsentDialogShownEvent += OnConsentDialogShownEvent;

            MoPubManager.OnAdLoadedEvent += OnBannerAdLoadedEvent;
            MoPubManager.OnAdFailedEvent += OnBannerAdFailedEvent;

            MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
            MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailedEvent;
            MoPubManager.OnInterstitialShownEvent += OnInterstitialShownEvent;
            MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissedEvent;
            MoPubManager.OnInterstitialExpiredEvent += OnInterstitialExpiredEvent;

            MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoadedEvent;
            MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailedEvent;
            MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
            MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShownEvent;
            MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
            MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedVideoExpiredEvent;
            MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        }

        private void OnDisable()
        {
            MoPubManager.OnSdkInitializedEvent -= OnSdkInitializedEvent;

            MoPubManager.OnConsentStatusChangedEvent -= OnConsentStatusChangedEvent;
            MoPubManager.OnConsentDialogLoadedEvent -= OnConsentDialogLoadedEvent;
            MoPubManager.OnConsentDialogFailedEvent -= OnConsentDialogFailedEvent;
            MoPubManager.OnConsentDialogShownEvent -= OnConsentDialogShownEvent;

            MoPubManager.OnAdLoadedEvent -= OnBannerAdLoadedEvent;
            MoPubManager.OnAdFailedEvent -= OnBannerAdFailedEvent;

            MoPubManager.OnInterstitialLoadedEvent -= OnInterstitialLoadedEvent;
            MoPubManager.OnInterstitialFailedEvent -= OnInterstitialFailedEvent;
            MoPubManager.OnInterstitialShownEvent -= OnInterstitialShownEvent;
            MoPubManager.OnInterstitialDismissedEvent -= OnInterstitialDismissedEvent;
            MoPubManager.OnInterstitialExpiredEvent -= OnInterstitialExpiredEvent;

            MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedVideoLoadedEvent;
            MoPubManager.OnRewardedVideoFailedEvent -= OnRewardedVideoFailedEvent;
            MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
            MoPubManager.OnRewardedVideoShownEvent -= OnRewardedVideoShownEvent;
            MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
            MoPubManager.OnRewardedVideoExpiredEvent -= OnRewardedVideoExpiredEvent;
            MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        }

        /// <summary>
        /// Marks the SDK ready and re-evaluates ads. The first real ad requests happen here,
        /// because earlier UpdateAdsState calls see IsInitialized as false.
        /// </summary>
        private void OnSdkInitializedEvent(string adUnitId)
        {
            Logger.Log("OnSdkInitializedEvent");
            IsInitialized = true;

            UpdateAdsState();
        }

        private void OnConsentStatusChangedEvent(MoPubBase.Consent.Status oldStatus, MoPubBase.Consent.Status newStatus, bool canCollectPersonalInfo)
        {
        }

        private void OnConsentDialogLoadedEvent()
        {
        }

        private void OnConsentDialogFailedEvent(string err)
        {
        }

        private void OnConsentDialogShownEvent()
        {
        }

        /// <summary>
        /// Traced delay: a request stamped at T and a call at T+3.46s gives 3.5. The loaded event
        /// fires on the first call. The shown event fires on the first call made while the banner
        /// is not hidden, so a banner loaded while hidden reports shown later, from ShowBanner.
        /// ShowBanner also calls this method, so both events can fire there before any load
        /// callback.
        /// </summary>
        private void TrackFirstBanner()
        {
            if (!m_firstBanner || !m_firstBannerShown)
            {
                var delay = (float)Math.Round((DateTime.Now - m_requestAdsTime).TotalSeconds, 1);

                if (!m_firstBanner)
                {
                    m_firstBanner = true;
                    FirstBannerLoaded?.Invoke(delay);
                }

                if (!IsBannerHidden && !m_firstBannerShown)
                {
                    m_firstBannerShown = true;
                    FirstBannerShown?.Invoke(delay);
                }
            }
        }

        /// <summary>
        /// Marking the banner unit as shown lets EnableBannerRefresh act. When IsBannerHidden is
        /// set, HideBanner hides the new banner and BannerShown is not raised.
        /// </summary>
        private void OnBannerAdLoadedEvent(string adUnitId, float height)
        {
            Logger.Log("OnBannerAdLoadedEvent");

            m_adUnitToShownMapping[adUnitId] = true;

            if (!m_firstBanner || !m_firstBannerShown)
            {
                TrackFirstBanner();
            }

            BannerLoaded?.Invoke();

            if (IsBannerHidden)
            {
                HideBanner();
            }
            else
            {
                BannerShown?.Invoke();
            }
        }

        private void OnBannerAdFailedEvent(string adUnitId, string error)
        {
            Logger.LogError("OnBannerAdFailedEvent: " + error);
        }

        private void OnInterstitialLoadedEvent(string adUnitId)
        {
            Logger.Log("OnInterstitialLoadedEvent");

            // Clears the pending flag on the settings' interstitial key, so RequestInterstitial
            // can send again once this ad is used.
            m_adUnitToRequestedMapping[m_mopubSettings.InterstitialKey] = false;
            m_adUnitToLoadedMapping[adUnitId] = true;

            InterstitialLoaded?.Invoke();
        }

        private void OnInterstitialFailedEvent(string adUnitId, string error)
        {
            m_adUnitToRequestedMapping[m_mopubSettings.InterstitialKey] = false;
            m_adUnitToLoadedMapping[adUnitId] = false;

            Logger.LogError("OnInterstitialFailedEvent: " + error);

            // Unity's Invoke calls RequestInterstitial by name after 5 seconds. The pending and
            // loaded flags were cleared above, so the retry is not skipped.
            Invoke("RequestInterstitial", 5f);
        }

        private void OnInterstitialExpiredEvent(string adUnitId)
        {
            Logger.Log("OnInterstitialExpiredEvent");
            m_adUnitToLoadedMapping[adUnitId] = false;

            InterstitialExpired?.Invoke();
        }

        private void OnInterstitialShownEvent(string adUnitId)
        {
            Logger.Log("OnInterstitialShownEvent");
            // Clearing the flag on show makes HasInterstitial false at once, and banner
            // autorefresh pauses while the interstitial is up.
            m_adUnitToLoadedMapping[adUnitId] = false;

            EnableBannerRefresh(false);

            InterstitialShown?.Invoke();
        }

        /// <summary>
        /// The steps run in order: the caller's close callback, the public event, a new request,
        /// the timestamp that starts InterstitialInterval, and finally banner refresh, which
        /// resumes only if the banner is not hidden.
        /// </summary>
        private void OnInterstitialDismissedEvent(string adUnitId)
        {
            Logger.Log("OnInterstitialDismissedEvent");
            m_adUnitToLoadedMapping[adUnitId] = false;

            // Null until ShowInterstitial registers callbacks, so nothing runs before the first
            // show.
            m_adUnitCallbacksMapping[adUnitId]?.CloseCallback?.Invoke();

            InterstitialClosed?.Invoke();
            RequestInterstitial();

            m_lastInterstitialTime = DateTime.Now;

            EnableBannerRefresh(!IsBannerHidden);
        }

        private void OnRewardedVideoLoadedEvent(string adUnitId)
        {
            Logger.Log("OnRewardedVideoLoadedEvent");
            m_adUnitToRequestedMapping[m_mopubSettings.RewardedKey] = false;
            m_adUnitToLoadedMapping[adUnitId] = true;

            RewardedVideoLoaded?.Invoke();
        }

        private void OnRewardedVideoFailedEvent(string adUnitId, string error)
        {
            m_adUnitToRequestedMapping[m_mopubSettings.RewardedKey] = false;
            m_adUnitToLoadedMapping[adUnitId] = false;
            Logger.LogError("OnRewardedVideoFailedEvent: " + error);

            // Retries after 5 seconds through Unity's Invoke by method name; the pending flag was
            // cleared above.
            Invoke("RequestReward", 5f);
        }

        private void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
        {
            m_adUnitToLoadedMapping[adUnitId] = false;
            Logger.LogError("OnRewardedVideoFailedToPlayEvent: " + error);

            // The pending flag was already cleared when this ad loaded, so the immediate
            // re-request goes through.
            RequestReward();
        }

        private void OnRewardedVideoShownEvent(string adUnitId)
        {
            Logger.Log("OnRewardedVideoShownEvent");
            RewardedVideoShown?.Invoke();
        }

        private void OnRewardedVideoClosedEvent(string adUnitId)
        {
            Logger.Log("OnRewardedVideoClosedEvent");
            m_adUnitToLoadedMapping[adUnitId] = false;

            // Any reward callback already ran in OnRewardedVideoReceivedRewardEvent, so only the
            // close callback runs here. A new video is then requested and banner refresh is
            // switched on.
            m_adUnitCallbacksMapping[adUnitId]?.CloseCallback?.Invoke();

            RewardedVideoClosed?.Invoke();
            RequestReward();

            EnableBannerRefresh(true);
        }

        private void OnRewardedVideoExpiredEvent(string adUnitId)
        {
            Logger.Log("OnRewardedVideoExpiredEvent");
            m_adUnitToLoadedMapping[adUnitId] = false;

            RewardedVideoExpired?.Invoke();
            RequestReward();
        }

        private void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
        {
            Logger.Log("OnRewardedVideoReceivedRewardEvent");
            // Label and amount are not passed on; the stored callback takes no arguments.
            m_adUnitCallbacksMapping[adUnitId]?.RewardedCallback?.Invoke();
        }
        #endregion

        /// <summary>
        /// Creates the singleton only once; later calls do nothing. AddComponent triggers OnEnable,
        /// so the handlers exist before the instance Init starts the SDK. The MopubSettings asset
        /// must load from a Resources folder, since a null result fails at the first settings
        /// access. DontDestroyOnLoad keeps the object across scene loads.
        /// </summary>
        public static void Init()
        {
            if (Instance == null)
            {
                var go = new GameObject("MopubWrapper");
                Instance = go.AddComponent<MopubWrapper>();

                var mopubSettings = Resources.Load<MopubSettings>("MopubSettings");

                DontDestroyOnLoad(go);
                Instance.Init(mopubSettings);
            }
        }
        /// <summary>
        /// Must run once per instance. The Dictionary.Add calls throw ArgumentException on a second
        /// call, or if any two of the banner, interstitial and rewarded keys are equal.
        /// m_mopubSettings is assigned first because the network list and ConsentEnabled read it.
        /// </summary>
        public void Init(MopubSettings mopubSettings)
        {
            m_mopubSettings = mopubSettings;

            MoPubAndroid.InitializeSdk(new MoPubBase.SdkConfiguration()
            {
                AdUnitId = mopubSettings.BannerKey,
                LogLevel = mopubSettings.LogsLevel,
                MediatedNetworks = new MoPubBase.MediatedNetwork[] 
                {
                    new MoPubBase.SupportedNetwork.AppLovin(),
                    new MoPubBase.SupportedNetwork.Facebook(),
                    new MoPubBase.SupportedNetwork.AdMob(),
                    new MoPubBase.SupportedNetwork.Tapjoy(),
                    new MoPubBase.SupportedNetwork.Unity(),
                    new MoPubBase.SupportedNetwork.Vungle(),
                    new MoPubBase.SupportedNetwork.IronSource(),
                    new MoPubBase.MediatedNetwork
                    {
                        NetworkConfiguration = new Dictionary<string, object>{
                            {"appID", m_mopubSettings.InneractiveId},
                        },
                        AdapterConfigurationClassName = "com.mopub.mobileads.InneractiveAdapterConfiguration"
                    },
                    new MoPubBase.MediatedNetwork
                    {
                        NetworkConfiguration = new Dictionary<string, object>(),
                        AdapterConfigurationClassName = "com.mopub.mobileads.SmaatoAdapterConfiguration"
                    }
                }
            });

            MoPubAndroid.LoadBannerPluginsForAdUnits(new[] { m_mopubSettings.BannerKey });
            MoPubAndroid.LoadInterstitialPluginsForAdUnits(new[] { m_mopubSettings.InterstitialKey });
            MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(new[] { m_mopubSettings.RewardedKey });

            // Seeding every key here lets indexer reads elsewhere work without key checks.
            m_adUnitToRequestedMapping.Add(m_mopubSettings.BannerKey, false);
            m_adUnitToLoadedMapping.Add(m_mopubSettings.BannerKey, false);
            m_adUnitToShownMapping.Add(m_mopubSettings.BannerKey, false);

            m_adUnitToRequestedMapping.Add(m_mopubSettings.InterstitialKey, false);
            m_adUnitToLoadedMapping.Add(m_mopubSettings.InterstitialKey, false);
            m_adUnitCallbacksMapping.Add(m_mopubSettings.InterstitialKey, null);

            m_adUnitToRequestedMapping.Add(m_mopubSettings.RewardedKey, false);
            m_adUnitToLoadedMapping.Add(m_mopubSettings.RewardedKey, false);
            m_adUnitCallbacksMapping.Add(m_mopubSettings.RewardedKey, null);

            IsBannerHidden = m_mopubSettings.HiddenBannerByDefault;

            SetLogLevel(mopubSettings.LogsLevel);

            // Runs UpdateAdsState through the consent call. With IsInitialized still false, this
            // pass only destroys the banner; ads are first requested from OnSdkInitializedEvent.
            RevokeConsent();
        }

        /// <summary>
        /// Runs on every initialization, consent or permission change. The else branch restamps
        /// m_requestAdsTime through RequestAds, which restarts the start interstitial delay. When
        /// banners are disabled, DestroyBanner after RequestAds removes a banner created under
        /// earlier permissions.
        /// </summary>
        private void UpdateAdsState()
        {
            if (!IsInitialized || !ConsentEnabled)
            {
                MoPubAndroid.DestroyBanner(m_mopubSettings.BannerKey);
            }
            else
            {
                RequestAds();

                if (!m_enableBanners)
                {
                    MoPubAndroid.DestroyBanner(m_mopubSettings.BannerKey);
                }
            }
        }

        /// <summary>
        /// Turning a type off stops new requests, and HasInterstitial or HasRewarded then return
        /// false, even if an ad of that type is already loaded.
        /// </summary>
        public void ChangeAdsPermissions(bool banners, bool interstitials, bool rewardedVideos)
        {
            m_enableBanners = banners;
            m_enableInterstitials = interstitials;
            m_enableRewardedVideos = rewardedVideos;

            UpdateAdsState();
        }

        /// <summary>
        /// Interstitial and rewarded requests pass through their own pending and loaded checks, so
        /// repeated calls do not stack requests. The banner is created at bottom centre.
        /// </summary>
        private void RequestAds()
        {
            Logger.Log($"RequestAds enableInters: {m_enableInterstitials}; enableVideos: {m_enableRewardedVideos}; enableBanners: {m_enableBanners}");
            m_requestAdsTime = DateTime.Now;

            if (m_enableInterstitials)
            {
                RequestInterstitial();
            }

            if (m_enableRewardedVideos)
            {
                RequestReward();
            }

            if (m_enableBanners)
            {
                MoPubAndroid.CreateBanner(m_mopubSettings.BannerKey, MoPubBase.AdPosition.BottomCenter);
            }
        }

        /// <summary>
        /// The hidden flag is cleared before TrackFirstBanner so that a first-shown event can fire
        /// here.
        /// </summary>
        public void ShowBanner()
        {
            Logger.Log("ShowBanner");

            IsBannerHidden = false;

            if (!m_firstBanner || !m_firstBannerShown)
            {
                TrackFirstBanner();
            }

            MoPubAndroid.ShowBanner(m_mopubSettings.BannerKey, true);
            EnableBannerRefresh(true);
        }

        public void HideBanner()
        {
            Logger.Log("HideBanner");

            IsBannerHidden = true;

            MoPubAndroid.ShowBanner(m_mopubSettings.BannerKey, false);
            EnableBannerRefresh(false);
        }

        /// <summary>
        /// Does nothing until a banner has loaded, or while banners are disabled; such calls are
        /// dropped, not queued.
        /// </summary>
        public void EnableBannerRefresh(bool value)
        {
            if (m_enableBanners && m_adUnitToShownMapping[m_mopubSettings.BannerKey])
                MoPubAndroid.SetAutorefresh(m_mopubSettings.BannerKey, value);
        }

        public void RequestInterstitial()
        {
            Logger.Log("RequestInterstitial");

            // Sends a request only when none is pending and none is loaded; the load, fail, show,
            // dismiss and expire handlers clear these flags.
            if (!m_adUnitToRequestedMapping[m_mopubSettings.InterstitialKey] && !m_adUnitToLoadedMapping[m_mopubSettings.InterstitialKey])
            {
                m_adUnitToRequestedMapping[m_mopubSettings.InterstitialKey] = true;
                MoPubAndroid.RequestInterstitialAd(m_mopubSettings.InterstitialKey, "", "");
            }
            else
            {
                Logger.LogWarning($"Interstitial {m_mopubSettings.InterstitialKey} has already requested.");
            }
        }

        /// <summary>
        /// Uses the wrapper's own loaded flag rather than an SDK query.
        /// </summary>
        public bool HasInterstitial()
        {
            return IsInitialized && m_enableInterstitials && m_adUnitToLoadedMapping[m_mopubSettings.InterstitialKey];
        }

        /// <summary>
        /// Three gates run in order: an interstitial is loaded, more than StartInterstitialDelay
        /// whole seconds have passed since the latest RequestAds, and more than
        /// InterstitialInterval whole seconds have passed since the last dismissal. For example,
        /// ads requested at T with a delay of 90.7 allow a show only after T+90s. With the default
        /// interval of 30, a dismissal at D blocks shows until after D+30s. Each failing gate logs
        /// a warning and returns false.
        /// </summary>
        public bool CanShowInterstitial()
        {
            if (HasInterstitial())
            {
                if (DateTime.Now > (m_requestAdsTime + new TimeSpan(0, 0, 0, (int)m_startInterstitialDelay)))
                {
                    if (DateTime.Now > (m_lastInterstitialTime + new TimeSpan(0, 0, 0, (int)m_interstitialInterval)))
                    {
                        return true;
                    }
                    else
                    {
                        Logger.LogWarning($"Interstitial interval: {m_interstitialInterval}\nCurrent deltatime: {(DateTime.Now - m_lastInterstitialTime).TotalSeconds}");
                        return false;
                    }
                }
                else
                {
                    Logger.LogWarning($"Start interstitial delay: {m_startInterstitialDelay}\nCurrent deltatime: {(DateTime.Now - m_requestAdsTime).TotalSeconds}");
                    return false;
                }
            }
            else
            {
                Logger.LogWarning("No interstitials");
                return false;
            }
        }

        /// <summary>
        /// When CanShowInterstitial is false, nothing is shown and closeCallback is neither stored
        /// nor called.
        /// </summary>
        public void ShowInterstitial(Action closeCallback = null)
        {
            Logger.Log("ShowInterstitial");

            if (CanShowInterstitial())
            {
                // Replaces any earlier callbacks, so only this call's closeCallback runs on
                // dismissal.
                m_adUnitCallbacksMapping[m_mopubSettings.InterstitialKey] = new CallbacksData
                {
                    RewardedCallback = null,
                    CloseCallback = closeCallback
                };

                MoPubAndroid.ShowInterstitialAd(m_mopubSettings.InterstitialKey);
            }
        }

        public void RequestReward()
        {
            Logger.Log("RequestRewardedVideo");

            if (!m_adUnitToRequestedMapping[m_mopubSettings.RewardedKey] && !m_adUnitToLoadedMapping[m_mopubSettings.RewardedKey])
            {
                m_adUnitToRequestedMapping[m_mopubSettings.RewardedKey] = true;
                MoPubAndroid.RequestRewardedVideo(m_mopubSettings.RewardedKey);
            }
            else
            {
                Logger.LogWarning($"Rewarded video {m_mopubSettings.RewardedKey} has already requested.");
            }
        }

        /// <summary>
        /// Unlike HasInterstitial, this asks the SDK directly whether a video is available.
        /// </summary>
        public bool HasRewarded()
        {
            return IsInitialized && m_enableRewardedVideos && MoPubAndroid.HasRewardedVideo(m_mopubSettings.RewardedKey);
        }

        /// <summary>
        /// Stores the callbacks before asking the SDK to show, so the reward and close events
        /// raised afterwards find them. Any earlier pair is replaced.
        /// </summary>
        public void ShowRewarded(Action rewardCallback = null, Action closeCallback = null)
        {
            Logger.Log("ShowRewardedVideo");

            m_adUnitCallbacksMapping[m_mopubSettings.RewardedKey] = new CallbacksData
            {
                RewardedCallback = rewardCallback,
                CloseCallback = closeCallback
            };

            MoPubAndroid.ShowRewardedVideo(m_mopubSettings.RewardedKey);
        }

        /// <summary>
        /// UpdateAdsState runs after the consent call, so ads are requested or the banner destroyed
        /// according to ConsentEnabled.
        /// </summary>
        public void GrantConsent()
        {
            Logger.Log("GrantConsent");

            MoPubAndroid.PartnerApi.GrantConsent();
            UpdateAdsState();
        }

        public void RevokeConsent()
        {
            Logger.Log("RevokeConsent");

            MoPubAndroid.PartnerApi.RevokeConsent();
            UpdateAdsState();
        }

        public void SetLogLevel(MoPubBase.LogLevel logLevel)
        {
            Logger.CurrentLogLevel = logLevel;
        }

        /// <summary>
        /// Holds the callbacks from one Show call; RewardedCallback stays null for interstitials.
        /// </summary>
        private class CallbacksData
        {
            public Action RewardedCallback;
            public Action CloseCallback;
        }
    }
}
