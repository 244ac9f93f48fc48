/*
 * Sends gameplay, monetization and ad telemetry to three analytics backends at once: the Facebook
 * SDK, Firebase Analytics and Branch. Public Log methods build a string-keyed parameter dictionary
 * and hand it to LogEvent, which strips null values and forwards the event to each backend.
 * Purchases skip LogEvent and use dedicated per-backend methods instead. Facebook and Firebase
 * events raised before their SDK is ready wait in static queues, which are replayed by Facebook's
 * init callback or by the Firebase initialize signal; Branch events are dropped until Branch
 * reports ready. The single instance, published through Instance by Initialize, supplies config
 * data for milestone events kept as counters in user prefs, drives a per-minute session tracker
 * for the first day, and fills in image-progress fields, while subscription screens share static
 * window and placement ids that tie the events of one purchase funnel together.
 */
using Facebook.Unity;
using Firebase.Analytics;
using Newtonsoft.Json;
using Briralix.Ixvatec;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;
using Parameter = Firebase.Analytics.Parameter;

namespace Briralix.Ixvatec
{
    /// <summary>
    /// Static callers reach the injected fields only through Instance. Methods that call
    /// Instance.CheckEvent or read progress data therefore need Initialize to have run on an
    /// injected instance first.
    /// </summary>
    public class AnalyticsManager : MonoBehaviour, IInitializable, IDisposable
    {
        /// <summary>
        /// Set by the first Initialize call. Any later call finds it non-null and does none of the
        /// startup work.
        /// </summary>
        private static AnalyticsManager _instance;
        /// <summary>
        /// Window and placement ids of the subscription screen last opened or tapped. They are
        /// shared by all subscription log methods, and skip, fail and success reset them to empty.
        /// </summary>
        private static string _lastSubscriptionWindowId = string.Empty;
        private static string _lastSubscriptionPlacementId = string.Empty;
        /// <summary>
        /// Facebook events raised while _fbInitialized is false, kept in arrival order.
        /// CheckQueueFbEvents replays and removes them.
        /// </summary>
        private static readonly List<EventStruct> _facebookEvents = new List<EventStruct>();
        /// <summary>
        /// Firebase events raised while FirebaseManager.IsComplete is false. OnFirebaseInitialize
        /// replays them when a completed initialize signal arrives.
        /// </summary>
        private static readonly List<EventStruct> _firebaseEvents = new List<EventStruct>();

        /// <summary>
        /// These are set by Zenject injection, so Initialize, Dispose and CheckEvent depend on
        /// injection having happened before they run.
        /// </summary>
        [Inject] private readonly GameConfig _gameConfig;
        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject] private readonly GlobalCoroutineManager _globalCoroutineManager;
        [Inject] private readonly SignalBus _signalBus;

        /// <summary>
        /// Null until Initialize runs. The ad-show methods dereference it directly, and
        /// AddImagesProgressInfo checks it before use.
        /// </summary>
        public static AnalyticsManager Instance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// Never returns null: a null or empty backing field is normalized to string.Empty on read.
        /// As a result, dictionaries built from it keep the window_id key instead of losing it to
        /// LogEvent's null stripping.
        /// </summary>
        private static string lastSubscriptionWindowId
        {
            get
            {
                if (string.IsNullOrEmpty(_lastSubscriptionWindowId))
                {
                    return _lastSubscriptionWindowId = string.Empty;
                }
                return _lastSubscriptionWindowId;
            }
            set
            {
                _lastSubscriptionWindowId = value;
            }
        }
        /// <summary>
        /// Uses the same normalization as lastSubscriptionWindowId, so placement_id is sent as an
        /// empty string rather than removed when a caller passed null.
        /// </summary>
        private static string lastSubscriptionPlacementId
        {
            get
            {
                if (string.IsNullOrEmpty(_lastSubscriptionPlacementId))
                {
                    return _lastSubscriptionPlacementId = string.Empty;
                }
                return _lastSubscriptionPlacementId;
            }
            set
            {
                _lastSubscriptionPlacementId = value;
            }
        }

        public void Initialize()
        {
            // Only the first call becomes the singleton. A repeated call does nothing, so the
            // Firebase signal subscription and the day-one coroutine are not started twice.
            if (_instance == null)
            {
                _instance = this;
                // Keeps the object alive across scene loads, so Instance stays valid for static
                // callers.
                DontDestroyOnLoad(this.gameObject);

                // Passing true lets the Facebook init callback flush any events queued before
                // initialization.
                InitializeFB(true);

                CheckDayOneTime();

                UnityEngine.Analytics.Analytics.SetUserId(ZendeskManager.GetUserId());

                _signalBus.Subscribe<FirebaseInitializeSignal>(OnFirebaseInitialize);

                try
                {
                    // Round-trips the config object through JSON to get its top-level fields as a
                    // flat dictionary. With Newtonsoft, nested objects come back as JSON token
                    // values, and the backends later send them as JSON text via ToString. A
                    // serialization failure is caught and logged rather than propagating out of
                    // Initialize.
                    LogConfigs(JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(_runtimeGameConfig.Configs)));
                }
                catch (Exception ex)
                {
                    DebugManager.LogException(ex);
                }
            }
        }
        /// <summary>
        /// TryUnsubscribe does not throw when no subscription exists, for example on an instance
        /// whose Initialize returned early.
        /// </summary>
        public void Dispose()
        {
            _signalBus.TryUnsubscribe<FirebaseInitializeSignal>(OnFirebaseInitialize);
            // Reports whole minutes since the current scene loaded, truncated, so 150 seconds
            // gives 2. These minutes are fed to the AppRunMinutes milestone counters.
            CheckEvent(GameEnums.AutoEventsType.AppRunMinutes, (int)(Time.timeSinceLevelLoad / 60f));
        }
        /// <summary>
        /// On resume (pauseStatus false), this reactivates the Facebook app session, or starts
        /// Facebook init again if it never finished. That init path does not flush the queue,
        /// because initialize is false.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                InitializeFB(false);
            }
        }

        /// <summary>
        /// An event waiting for its backend. Because this is a struct, List.Remove matches entries
        /// by field equality, meaning the same name and the same dictionary reference.
        /// </summary>
        private struct EventStruct
        {
            public string Event;
            public Dictionary<string, object> Parameters;
        }

        /// <summary>
        /// Keeps _fbInitialized false until the FB.Init callback runs, so LogFacebookEvent queues
        /// events in the meantime instead of sending them. If the SDK is already initialized, only
        /// ActivateApp runs and the queue is not flushed here.
        /// </summary>
        private static void InitializeFB(bool initialize)
        {
            if (FB.IsInitialized)
            {
                _fbInitialized = true;
                FB.ActivateApp();
            }
            else
            {
                _fbInitialized = false;
                // Inside the callback the flag is set first. This sends the initialize and
                // first_open_custom events straight to Facebook, ahead of the older queued events
                // flushed at the end.
                FB.Init(
                    () =>
                    {
                        _fbInitialized = true;

                        FB.Mobile.SetAdvertiserIDCollectionEnabled(true);
                        FB.Mobile.SetAutoLogAppEventsEnabled(true);

                        FB.ActivateApp();
                        LogInitializing();

                        // The persisted flag is written only after first_open_custom is logged, so
                        // the event fires once per preferences store.
                        if (!UserPrefsManager.GetBoolean(GameEnums.UserPrefsKeys.FirstOpenCustom, false))
                        {
                            LogFirstOpenCustom();
                            UserPrefsManager.SetBoolean(GameEnums.UserPrefsKeys.FirstOpenCustom, true, true);
                        }

                        if (initialize)
                        {
                            CheckQueueFbEvents();
                        }
                    }
                );
            }
        }
        /// <summary>
        /// Controls whether Facebook events are sent directly. InitializeFB writes it, and
        /// LogFacebookEvent and LogFacebookPurchase read it.
        /// </summary>
        private static bool _fbInitialized;

        /// <summary>
        /// Advances every configured milestone whose Type matches by value. Nothing happens when
        /// the events map is null or has no match.
        /// </summary>
        private void CheckEvent(GameEnums.AutoEventsType type, int value)
        {
            if (_runtimeGameConfig.Events.Events != null)
            {
                var events = _runtimeGameConfig.Events.Events.Where(i => i.Value.Type == type).ToList();
                if (events.Count != 0)
                {
                    foreach (var @event in events)
                    {
                        CheckEvent(@event.Key, @event.Value, value);
                    }
                }
            }
        }
        /// <summary>
        /// The milestone counter lives in user prefs under eventId. A non-negative value is the
        /// running total, and -1 marks a milestone that already fired and is never checked again.
        /// Example: with Count 3, a stored 2 and value 1, the total becomes 3, which reaches Count;
        /// with Days 0 the event is logged and -1 is saved.
        /// </summary>
        private void CheckEvent(string eventId, EventsModel.EventModel @event, int value)
        {
            if (!string.IsNullOrEmpty(eventId) && @event != null)
            {
                var current = UserPrefsManager.GetInt(eventId, 0);
                DebugManager.LogFormat("CheckEvent: {0} -> current count = {1}; min count = {2}; max days = {3}", eventId, current,
                    @event.Count, @event.Days);
                // A negative stored value means the milestone fired earlier. It is left as is, and
                // nothing is logged or saved.
                if (current >= 0)
                {
                    current += value;
                    if (current >= @event.Count)
                    {
                        // With a day limit, the event fires only while the whole days since
                        // FirstStart, truncated, are at most Days. For Days 7, an elapsed 7.9 days
                        // counts as 7 and fires, while 8.1 does not. Outside the window the
                        // increased total is still saved, but no event is logged.
                        if (@event.Days > 0)
                        {
                            // An unset FirstStart is set to now in the runtime user data; this
                            // method does not save it. The first qualifying check then counts as
                            // day 0.
                            if (_runtimeGameConfig.UserData.FirstStart <= DateTime.MinValue)
                            {
                                _runtimeGameConfig.UserData.FirstStart = DateTime.UtcNow;
                            }
                            if ((int)(DateTime.UtcNow - _runtimeGameConfig.UserData.FirstStart).TotalDays <= @event.Days)
                            {
                                current = -1;
                                LogEvent(@event.EventId);
                            }
                        }
                        else
                        {
                            current = -1;
                            LogEvent(@event.EventId);
                        }
                    }
                    // The total is written whether or not the event fired, so the next call
                    // continues from the saved value.
                    UserPrefsManager.SetInt(eventId, current, true);
                }
            }
        }
        /// <summary>
        /// Covers the first 24 hours after FirstStart. Across any number of sessions it logs at
        /// most eleven day_one_session_time events, minutes 0 through 10, with DayOneTime as the
        /// saved cursor.
        /// </summary>
        private void CheckDayOneTime()
        {
            // An unset FirstStart (DateTime.MinValue) puts the one-day limit far in the past, so
            // nothing is tracked. A DayOneTime above 10 means tracking already finished.
            if (DateTime.UtcNow <= _runtimeGameConfig.UserData.FirstStart.AddDays(1) 
                && _runtimeGameConfig.UserData.DayOneTime >= 0 
                && _runtimeGameConfig.UserData.DayOneTime <= 10)
            {
                // The post-increment logs the old value, so a fresh counter logs minute 0 at once
                // and then saves 1.
                if (_runtimeGameConfig.UserData.DayOneTime == 0)
                {
                    LogDayOneSessionTime(_runtimeGameConfig.UserData.DayOneTime++);
                    _runtimeGameConfig.SaveUserData(true);
                }

                // Also starts for any saved DayOneTime from 1 to 10. For example, a later session
                // with 5 stored logs minute 5 after its first 60 seconds.
                _globalCoroutineManager.StartCoroutine(CheckDayOneTimeCoroutine());
            }
        }
        /// <summary>
        /// Waits before each log, measured in scaled game time, so each minute after 0 needs a full
        /// minute of runtime in that session. The loop tests after incrementing: logging minute 10
        /// leaves DayOneTime at 11 and ends the loop. The loop also ends once 24 hours from
        /// FirstStart have passed.
        /// </summary>
        private IEnumerator CheckDayOneTimeCoroutine()
        {
            var waiter = new WaitForSeconds(60f);
            do
            {
                yield return waiter;

                LogDayOneSessionTime(_runtimeGameConfig.UserData.DayOneTime++);
                _runtimeGameConfig.SaveUserData(true);
            }
            while (DateTime.UtcNow <= _runtimeGameConfig.UserData.FirstStart.AddDays(1) 
                && _runtimeGameConfig.UserData.DayOneTime <= 10);
        }

        private static void LogInitializing()
        {
            LogEvent("initialize");
        }
        public static void LogFirstOpenCustom()
        {
            LogEvent("first_open_custom");
        }
        public static void LogMainFirstOpened()
        {
            LogEvent("main_first_opened");
        }
        /// <summary>
        /// When first is true, both the generic event and the _d0 variant are sent.
        /// </summary>
        public static void LogRateUsShown(bool first)
        {
            LogEvent("rate_us_shown");
            if (first)
            {
                LogEvent("rate_us_shown_d0");
            }
        }
        public static void LogRateUs(string action)
        {
            var parameters = new Dictionary<string, object>();

            parameters["action"] = action;

            LogEvent("rate_us_action", parameters);
        }
        /// <summary>
        /// Sends the same dictionary under a generic name and a per-rating name, so stars 5 also
        /// logs rate_us_stars_5.
        /// </summary>
        public static void LogRateUs(int stars)
        {
            var parameters = new Dictionary<string, object>();

            parameters["stars"] = stars;

            LogEvent("rate_us_stars", parameters);
            LogEvent("rate_us_stars_" + stars, parameters);
        }
        /// <summary>
        /// Reports stars + 1, so a caller passing 3 logs 4.
        /// </summary>
        public static void LogRateUsRedirect(int stars)
        {
            var parameters = new Dictionary<string, object>();

            parameters["stars"] = stars + 1;

            LogEvent("rate_us_redirect", parameters);
        }
        public static void LogDayOneSessionTime(int minute)
        {
            var parameters = new Dictionary<string, object>();

            parameters["minute"] = minute;

            LogEvent("day_one_session_time", parameters);
        }
        /// <summary>
        /// A null or empty map is skipped, so no parameterless server_configs event is sent.
        /// </summary>
        public static void LogConfigs(Dictionary<string, object> parameters)
        {
            if (parameters != null && parameters.Count > 0)
            {
                LogEvent("server_configs", parameters);
            }
        }
        public static void LogLostStreamingAssets(string newFolder, string oldFolder, string file)
        {
            var parameters = new Dictionary<string, object>();

            parameters["new_folder"] = newFolder;
            parameters["old_folder"] = oldFolder;
            parameters["file"] = file;

            LogEvent("lost_streaming_assets", parameters);
        }
        public static void LogOpenUrl(string url)
        {
            var parameters = new Dictionary<string, object>();

            parameters["url"] = url;

            LogEvent("open_url", parameters);
        }

        /// <summary>
        /// Sent only when InternetManager reports a connection; otherwise the purchase is neither
        /// recorded nor queued anywhere. The enum name of packageId becomes packageName for all
        /// three backends.
        /// </summary>
        public static void LogPurchase(decimal priceAmount, string priceCurrency, GameEnums.PaymentKeys packageId)
        {
            if (InternetManager.CheckInternetConnection())
            {
                var packageName = packageId.ToString();

                LogFacebookPurchase(priceAmount,priceCurrency, packageName);
                LogFirebasePurchase(priceAmount, priceCurrency, packageName);
                LogBranchPurchase(priceAmount, priceCurrency, packageName);
            }
        }

        /// <summary>
        /// Adds progress counts only when the singleton and its config exist. Otherwise the event
        /// goes out without these keys.
        /// </summary>
        private static void AddImagesProgressInfo(Dictionary<string, object> parameters)
        {
            if (_instance != null && _instance._runtimeGameConfig != null)
            {
                parameters["started_images"] = Instance._runtimeGameConfig.ProgressImagesGlobal.Images.Count;
                parameters["completed_images"] = Instance._runtimeGameConfig.CompletedImages.Count;
                if (!string.IsNullOrEmpty(Instance._runtimeGameConfig.UserData.LastColoringImageId))
                {
                    parameters["last_coloring_image_id"] = Instance._runtimeGameConfig.UserData.LastColoringImageId;
                }
            }
        }
        /// <summary>
        /// An empty windowId is ignored entirely and leaves the stored ids unchanged. Otherwise the
        /// ids are stored for the later tapped, cancel, fail and success events.
        /// </summary>
        public static void LogSubscrOpened(string windowId, string placementId)
        {
            if (!string.IsNullOrEmpty(windowId))
            {
                lastSubscriptionWindowId = windowId;
                lastSubscriptionPlacementId = placementId;

                var parameters = new Dictionary<string, object>();
                parameters["window_id"] = lastSubscriptionWindowId;
                parameters["placement_id"] = lastSubscriptionPlacementId;
                AddImagesProgressInfo(parameters);
                LogEvent("Subscr_opened", parameters);

                // The first open in this preferences store also sends Subscr_opened_d0 with the
                // same dictionary. The flag is set after the send.
                if (!UserPrefsManager.GetBoolean(GameEnums.UserPrefsKeys.SubscrOpenedD0, false))
                {
                    LogEvent("Subscr_opened_d0", parameters);
                    UserPrefsManager.SetBoolean(GameEnums.UserPrefsKeys.SubscrOpenedD0, true, true);
                }
            }
        }
        /// <summary>
        /// Skipping ends the funnel: the stored ids are cleared even when windowId is empty and
        /// nothing was logged.
        /// </summary>
        public static void LogSkipPaidBanner(string windowId)
        {
            if (!string.IsNullOrEmpty(windowId))
            {
                var parameters = new Dictionary<string, object>();
                parameters["window_id"] = windowId;
                AddImagesProgressInfo(parameters);
                LogEvent("Subscr_skipped", parameters);
            }
            _lastSubscriptionWindowId = string.Empty;
            _lastSubscriptionPlacementId = string.Empty;
        }
        /// <summary>
        /// Always logs. It overwrites the stored window id with windowId but keeps the placement
        /// from the last open; a null windowId is stored and read back as empty.
        /// </summary>
        public static void LogSubscrTapped(string itemId, string windowId)
        {
            lastSubscriptionWindowId = windowId;
            var parameters = new Dictionary<string, object>();
            parameters["item_id"] = itemId;
            parameters["window_id"] = lastSubscriptionWindowId;
            parameters["placement_id"] = lastSubscriptionPlacementId;
            AddImagesProgressInfo(parameters);
            LogEvent("Subscr_tapped", parameters);
        }
        /// <summary>
        /// Does not clear the stored ids, so a later fail or success in the same funnel still
        /// carries them.
        /// </summary>
        public static void LogSubscrCancel(string itemId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["item_id"] = itemId;
            parameters["window_id"] = lastSubscriptionWindowId;
            parameters["placement_id"] = lastSubscriptionPlacementId;
            AddImagesProgressInfo(parameters);
            LogEvent("Subscr_cancel", parameters);
        }
        /// <summary>
        /// Logs only if a window id was stored by an open, tap or restore, then clears both ids
        /// either way.
        /// </summary>
        public static void LogSubscrFail(string itemId)
        {
            if (!string.IsNullOrEmpty(_lastSubscriptionWindowId))
            {
                var parameters = new Dictionary<string, object>();
                parameters["item_id"] = itemId;
                parameters["window_id"] = lastSubscriptionWindowId;
                parameters["placement_id"] = lastSubscriptionPlacementId;
                AddImagesProgressInfo(parameters);
                LogEvent("Subscr_fail", parameters);
            }
            _lastSubscriptionWindowId = string.Empty;
            _lastSubscriptionPlacementId = string.Empty;
        }
        /// <summary>
        /// Same gating and clearing as LogSubscrFail. item_id holds the enum value, which Firebase
        /// and Branch send as its name through ToString.
        /// </summary>
        public static void LogSubscrSuccess(GameEnums.PaymentKeys itemId)
        {
            if (!string.IsNullOrEmpty(_lastSubscriptionWindowId))
            {
                var parameters = new Dictionary<string, object>();
                parameters["item_id"] = itemId;
                parameters["window_id"] = lastSubscriptionWindowId;
                parameters["placement_id"] = lastSubscriptionPlacementId;
                AddImagesProgressInfo(parameters);
                LogEvent("Subscr_success", parameters);
            }
            _lastSubscriptionWindowId = string.Empty;
            _lastSubscriptionPlacementId = string.Empty;
        }
        public static void LogBottomMiniBannerClick(int itemId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["item_id"] = itemId;
            LogEvent("bottom_mini_banner_tapped", parameters);
        }
        public static void LogBottomMiniBannerShown(int itemId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["item_id"] = itemId;
            LogEvent("bottom_mini_banner_shown", parameters);
        }

        public static void LogBoosterItemSelect(string imageId, string itemId, string color, uint count)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            parameters["booster_id"] = itemId;
            parameters["color"] = color;
            parameters["count"] = count;
            LogEvent("booster_tapped", parameters);
        }
        public static void LogBoosterItemUse(string imageId, string itemId, string color, uint count)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            parameters["booster_id"] = itemId;
            parameters["color"] = color;
            parameters["count"] = count;
            LogEvent("booster_used", parameters);
        }
        /// <summary>
        /// A factor of 0 or 1 sends booster_add without a factor key. A factor of 2 or more
        /// switches the event to reward_booster_double_get and adds factor.
        /// </summary>
        public static void LogBoosterItemAdd(string imageId, string itemId, string color, uint count, uint factor = 1)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            parameters["booster_id"] = itemId;
            parameters["color"] = color;
            parameters["count"] = count;
            if (factor <= 1)
            {
                LogEvent("booster_add", parameters);
            }
            else
            {
                parameters["factor"] = factor;
                LogEvent("reward_booster_double_get", parameters);
            }
        }

        /// <summary>
        /// Besides the event, this advances the AdInter and the generic Ad milestone counters by
        /// one each, and it dereferences Instance.
        /// </summary>
        public static void LogInterAdShow()
        {
            LogEvent("inter_shown");
            Instance.CheckEvent(GameEnums.AutoEventsType.AdInter, 1);
            Instance.CheckEvent(GameEnums.AutoEventsType.Ad, 1);
        }
        public static void LogInterAdClick()
        {
            LogEvent("inter_clicked");
        }
        public static void LogBannerAdClick()
        {
            LogEvent("banner_clicked");
        }

        /// <summary>
        /// Stores the enum value itself, which Firebase and Branch convert with ToString. Only the
        /// AdReward counter is advanced.
        /// </summary>
        public static void LogRewardedAdShow(GameEnums.RewardType type)
        {
            var parameters = new Dictionary<string, object>();
            parameters["type"] = type;
            LogEvent("reward_shown", parameters);
            Instance.CheckEvent(GameEnums.AutoEventsType.AdReward, 1);
        }
        public static void LogRewardedClick(GameEnums.RewardType type)
        {
            var parameters = new Dictionary<string, object>();
            parameters["type"] = type;
            LogEvent("reward_click", parameters);
        }
        /// <summary>
        /// Sends reward_success with the type name, plus a parameterless per-type event named from
        /// the enum. It then advances the AdRewardSuccess and Ad counters.
        /// </summary>
        public static void LogRewardedAdSuccess(GameEnums.RewardType type)
        {
            var parameters = new Dictionary<string, object>();
            parameters["type"] = type.ToString();
            LogEvent("reward_success", parameters); 
            LogEvent($"reward_{type.ToString()}_success");
            Instance.CheckEvent(GameEnums.AutoEventsType.AdRewardSuccess, 1);
            Instance.CheckEvent(GameEnums.AutoEventsType.Ad, 1);
        }
        public static void LogRewardedAdBooster(string imageId, string itemId, string color)
        {
            var parameters = new Dictionary<string, object>();
            parameters["booster_id"] = itemId;
            parameters["image_id"] = imageId;
            parameters["color"] = color;
            LogEvent("rewardBooster_tapped", parameters);
        }
        public static void LogDoubleRewardedAdBooster(string imageId, string itemId, string color, uint factor)
        {
            var parameters = new Dictionary<string, object>();
            parameters["booster_id"] = itemId;
            parameters["image_id"] = imageId;
            parameters["color"] = color;
            parameters["factor"] = factor;
            LogEvent("reward_booster_double_tapped", parameters);
        }
        public static void LogRewardedImage(string imageId, GameEnums.RewardType type)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            parameters["type"] = type.ToString();
            LogEvent("rewardImage_tapped", parameters);
        }

        public static void LogRewardedVideoLoaded() 
        {
            LogEvent("onRewardedVideoLoaded");
        }
        public static void LogRewardedVideoFailedToLoad()
        {
            LogEvent("onRewardedVideoFailedToLoad");
        }
        public static void LogRewardedVideoShown()
        {
            LogEvent("onRewardedVideoShown");
        }
        public static void LogRewardedVideoCanceled()
        {
            LogEvent("onRewardedVideoCanceled");
        }
        public static void LogRewardedVideoExpired()
        {
            LogEvent("onRewardedVideoExpired");
        }
        public static void LogRewardedVideoClicked()
        {
            LogEvent("onRewardedVideoClicked");
        }
        public static void LogRewardedVideoFinished()
        {
            LogEvent("onRewardedVideoFinished");
        }
        public static void LogInterstitialLoaded()
        {
            LogEvent("onInterstitialLoaded");
        }
        public static void LogInterstitialFailedToLoad()
        {
            LogEvent("onInterstitialFailedToLoad");
        }
        public static void LogInterstitialShown()
        {
            LogEvent("onInterstitialShown");
        }
        public static void LogInterstitialClosed()
        {
            LogEvent("onInterstitialClosed");
        }
        public static void LogOnInterstitialClicked()
        {
            LogEvent("onInterstitialClicked");
        }
        public static void LogOnInterstitialExpired()
        {
            LogEvent("onInterstitialExpired");
        }
        public static void LogOnBannerLoaded()
        {
            LogEvent("onBannerLoaded");
        }
        public static void LogOnBannerFailedToLoad()
        {
            LogEvent("onBannerFailedToLoad");
        }
        public static void LogOnBannerShown()
        {
            LogEvent("onBannerShown");
        }
        public static void LogOnBannerClicked()
        {
            LogEvent("onBannerClicked");
        }
        public static void LogOnBannerExpired()
        {
            LogEvent("onBannerExpired");
        }
        /// <summary>
        /// time_start is seconds since startup rounded to one decimal, so 12.34 becomes 12.3. gdpr
        /// copies UIGdprWindow.IsShownGdpr at call time.
        /// </summary>
        public static void LogFirstBannerLoaded(float timeFromSdkInit)
        {
            var parameters = new Dictionary<string, object>();
            parameters["time_sdk"] = timeFromSdkInit;
            float timeStart = (float)Math.Round(Time.realtimeSinceStartup, 1);
            parameters["time_start"] = timeStart;
            parameters["gdpr"] = UIGdprWindow.IsShownGdpr;
            LogEvent("first_banner_loaded_delay", parameters);
        }
        public static void LogFirstBannerShown(float timeFromSdkInit)
        {
            var parameters = new Dictionary<string, object>();
            parameters["time_sdk"] = timeFromSdkInit;
            float timeStart = (float)Math.Round(Time.realtimeSinceStartup, 1);
            parameters["time_start"] = timeStart;
            parameters["gdpr"] = UIGdprWindow.IsShownGdpr;
            LogEvent("first_banner_shown_delay", parameters);
        }

        public static void LogLibraryTapped()
        {
            LogEvent("library_tapped");
        }
        public static void LogLibraryShown()
        {
            LogEvent("library_shown");
        }
        public static void LogDailyTapped()
        {
            LogEvent("daily_tapped");
        }
        public static void LogDailyOpened()
        {
            LogEvent("daily_opened");
        }
        public static void LogDailyShown()
        {
            LogEvent("daily_shown");
        }
        public static void LogNewsTapped()
        {
            LogEvent("news_list_tapped");
        }
        public static void LogNewsShown()
        {
            LogEvent("news_list_shown");
        }
        public static void LogWorkHistoryTapped()
        {
            LogEvent("work_history_tapped");
        }
        public static void LogWorkHistoryShown()
        {
            LogEvent("work_history_shown");
        }
        public static void LogSettingsTapped()
        {
            LogEvent("settings_tapped");
        }
        public static void LogSettingsShown()
        {
            LogEvent("settings_shown");
        }
        public static void LogCategoryTapped(string categoryId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["category_id"] = categoryId;
            LogEvent("category_tapped", parameters);
        }
        public static void LogShowCategory(string categoryId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["category_id"] = categoryId;
            LogEvent("category_opened", parameters);
        }
        /// <summary>
        /// When factor is above 1, factor is written into the caller's own dictionary, so that
        /// dictionary has changed after the call.
        /// </summary>
        public static void LogDailyRewards(Dictionary<string, object> parameters, uint factor)
        {
            if (factor > 1)
            {
                parameters["factor"] = factor;
                LogEvent("daily_bonus_get_double", parameters);
            }
            else
            {
                LogEvent("daily_bonus_get", parameters);
            }
        }
        public static void LogDailyRewardsDouble(bool hasReward, uint factor)
        {
            var parameters = new Dictionary<string, object>();
            parameters["has_reward"] = hasReward;
            parameters["factor"] = factor;
            LogEvent("daily_bonus_tapped_double", parameters);
        }
        public static void LogFindMoreTapped()
        {
            LogEvent("find_more_tapped");
        }
        public static void LogGetMoreTapped()
        {
            LogEvent("more_images");
        }
        public static void LogImageBonusGet(string imageId, string source)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            parameters["source"] = source;
            LogEvent("image_bonus_get", parameters);
        }
        public static void LogUserConnected(string imageId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            LogEvent("user_connected", parameters);
        }
        public static void LogNewsTapped(string key)
        {
            var parameters = new Dictionary<string, object>();
            parameters["key"] = key;
            LogEvent("news_tapped", parameters);
        }
        /// <summary>
        /// The event name comes from the caller. An empty eventId reaches no backend, because
        /// LogEvent skips empty names.
        /// </summary>
        public static void LogTopBannerClickEvent(string bannerId, string eventId, string linkTo)
        {
            var parameters = new Dictionary<string, object>();
            parameters["banner_name"] = bannerId;
            parameters["link_to"] = linkTo;
            LogEvent(eventId, parameters);
        }
        public static void LogOpenPremiumImageBanner(string imageId, bool daily)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            parameters["isDaily"] = daily;
            LogEvent("open_premium_image_banner", parameters);
        }
        public static void LogImageImpressions(string imageId, string categoryId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            parameters["category_id"] = categoryId;
            LogEvent("image_impressions", parameters);
        }
        public static void LogDeletedImage(string imageId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            LogEvent("picture_deleted", parameters);
        }
        public static void LogTutorialStart(int count)
        {
            var parameters = new Dictionary<string, object>();
            parameters["count"] = count;
            LogEvent("tutor_opened", parameters);
        }
        /// <summary>
        /// Seconds become whole minutes via Mathf.RoundToInt, which rounds halves to even: 150 s is
        /// 2.5 and gives 2, while 210 s is 3.5 and gives 4.
        /// </summary>
        public static void LogTutorialComplete(float time)
        {
            var parameters = new Dictionary<string, object>();
            parameters["time"] = Mathf.RoundToInt(time / 60);
            LogEvent("tutor_completed", parameters);
        }
        public static void LogTutorialLeave(float time, int steps)
        {
            var parameters = new Dictionary<string, object>();
            parameters["time"] = Mathf.RoundToInt(time / 60);
            parameters["steps"] = steps;
            LogEvent("tutor_skipped", parameters);
        }
        /// <summary>
        /// type is added only when non-empty, and time uses the same minute rounding as
        /// LogTutorialComplete.
        /// </summary>
        public static void LogTutorialStep(float time, int steps, string type = null)
        {
            var parameters = new Dictionary<string, object>();
            parameters["time"] = Mathf.RoundToInt(time / 60);
            parameters["steps"] = steps;
            if (!string.IsNullOrEmpty(type))
            {
                parameters["type"] = type;
            }
            LogEvent("tutor_step", parameters);
        }
        public static void LogImageOpened(string imageId, string categoryId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            parameters["category_id"] = categoryId;
            LogEvent("image_opened", parameters);
        }
        public static void LogColoringStart(string imageId, string source, string categoryId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            parameters["source"] = source;
            parameters["category_id"] = categoryId;
            LogEvent("coloring_start", parameters);
        }
        /// <summary>
        /// percents is sent as given without a range check, and time uses the same half-to-even
        /// minute rounding.
        /// </summary>
        public static void LogColoringLeave(string imageId, float time, int percents, string source, string categoryId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            parameters["time"] = Mathf.RoundToInt(time / 60);
            parameters["percents"] = percents;
            parameters["source"] = source;
            parameters["category_id"] = categoryId;
            LogEvent("coloring_session", parameters);
        }
        public static void LogColoringComplete(string imageId, float time, bool completeAll, string source, string categoryId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            parameters["time"] = Mathf.RoundToInt(time / 60);
            parameters["complete_all"] = completeAll;
            parameters["source"] = source;
            parameters["category_id"] = categoryId;
            LogEvent("coloring_complete", parameters);
        }
        public static void LogColoringRestarted(string imageId, string categoryId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            parameters["category_id"] = categoryId;
            LogEvent("coloring_restarted", parameters);
        }
        public static void LogNextImageOpened(string imageId, string button)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            parameters["button"] = button;
            LogEvent("next_opened", parameters);
        }
        /// <summary>
        /// The char is boxed into the dictionary and reaches Firebase and Branch as a one-character
        /// string.
        /// </summary>
        public static void LogUseZoomPanel(char id)
        {
            var parameters = new Dictionary<string, object>();
            parameters["action"] = id;
            LogEvent("zooming_use", parameters);
        }


        public static void LogOpenMusicMenu()
        {
            LogEvent("music_open");
        }
        public static void LogPlayMusic(string musicId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["music_id"] = musicId;
            LogEvent("music_play", parameters);
        }
        public static void LogUnlockMusic(string musicId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["music_id"] = musicId;
            LogEvent("music_unlock", parameters);
        }
        public static void LogUnlockAllMusicTapped()
        {
            LogEvent("music_unlock_all_tapped");
        }

        public static void LogSharingClick(string imageId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            LogEvent("shareBtn_tapped", parameters);
        }
        public static void LogSharingOpened(string imageId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            LogEvent("shareScr_opened", parameters);
        }
        public static void LogSharing(string imageId, string type)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            parameters["type"] = type;
            LogEvent("sharing", parameters);
        }
        public static void LogRestart(string imageId)
        {
            var parameters = new Dictionary<string, object>();
            parameters["image_id"] = imageId;
            LogEvent("redoBtn_tapped", parameters);
        }
        public static void LogSharingAppClick()
        {
            LogEvent("share_button_link");
        }


        public static void LogSettingsContactUsTapped()
        {
            LogEvent("contactUs_tapped");
        }
        public static void LogSettingsHelpCenterTapped()
        {
            LogEvent("helpCenter_tapped");
        }
        /// <summary>
        /// Writes the backing fields directly. A later fail or success is then attributed to this
        /// window and placement even without a preceding open.
        /// </summary>
        public static void LogSettingsPurchasesRestored(string windowId, string placementId)
        {
            _lastSubscriptionWindowId = windowId;
            _lastSubscriptionPlacementId = placementId;
            LogEvent("purchases_restored_tapped");
        }
        public static void LogSettingsPrivacyTapped()
        {
            LogEvent("privacy_tapped");
        }
        public static void LogSettingsAboutUsTapped()
        {
            LogEvent("aboutUs_tapped");
        }
        public static void LogSettingsSharingApp()
        {
            LogEvent("sharingApp_tapped");
        }
        public static void LogSettingsTutorialTapped()
        {
            LogEvent("tutorial_tapped");
        }
        public static void LogSettingsToggleer(string itemId, bool on)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["item_id"] = itemId;
            parameters["enable"] = on;
            LogEvent("settings_toggle", parameters);
        }
        public static void LogOurAppTapped(string itemId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["item_id"] = itemId;
            LogEvent("our_app_tapped", parameters);
        }
        public static void LogNotificationClick(string type)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["type"] = type;
            LogEvent("notification_tapped", parameters);
        }

        /// <summary>
        /// Iterates a snapshot, so each entry can be removed from the live list right after it is
        /// handed to LogFacebookEvent. If anything throws, the remaining entries stay queued.
        /// </summary>
        private static void CheckQueueFbEvents()
        {
            if (_facebookEvents.Any())
            {
                try
                {
                    foreach (var @event in _facebookEvents.ToArray())
                    {
                        LogFacebookEvent(@event.Event, null, @event.Parameters);
                        _facebookEvents.Remove(@event);
                    }
                }
                catch (Exception ex)
                {
                    DebugManager.LogException(ex);
                }
            }
        }
        /// <summary>
        /// Replays the queued Firebase events only for a completed signal. Each replay goes through
        /// LogFirebaseEvent, which sends the event only if FirebaseManager.IsComplete is true.
        /// InitializedAnalytics is set even when the signal reports failure.
        /// </summary>
        private void OnFirebaseInitialize(FirebaseInitializeSignal signal)
        {
            if (signal.IsComplete)
            {
                if (_firebaseEvents.Any())
                {
                    try
                    {
                        foreach (var @event in _firebaseEvents.ToArray())
                        {
                            LogFirebaseEvent(@event.Event, @event.Parameters);
                            _firebaseEvents.Remove(@event);
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugManager.LogException(ex);
                    }
                }
            }
            DebugManager.InitializedAnalytics = true;
        }

        /// <summary>
        /// Central dispatch for the Log methods. Null-valued keys are removed from the caller's own
        /// dictionary, using a snapshot of the keys so it can change while iterating, so every
        /// backend sees the same key set. The event goes to the three backends only when the name
        /// is non-empty.
        /// </summary>
        private static void LogEvent(string eventName, Dictionary<string, object> parameters = null)
        {
            if (parameters != null)
            {
                foreach (var key in parameters.Keys.ToArray())
                {
                    if (parameters[key] == null)
                    {
                        parameters.Remove(key);
                        DebugManager.LogWarningFormat("LogEvent: null value for key {0}", key);
                    }
                }
            }

            if (!string.IsNullOrEmpty(eventName))
            {
                LogFacebookEvent(eventName, null, parameters);
                LogFirebaseEvent(eventName, parameters);
                LogBranchEvent(eventName, parameters);
            }

            // Debug builds print key=value pairs joined by semicolons, such as stars=5;action=x.
            // Every other case prints just the event name through Unity's logger, including
            // parameterless events in debug builds.
            if (parameters != null && DebugModeManager.isDebugBuild)
            {
                DebugManager.LogFormat("Log event: {0}\r\n{1}", eventName,
                    string.Join(";", parameters
                        .Select(x => x.Key + "=" + x.Value)
                        .ToArray()));
            }
            else
            {
                Debug.LogFormat("Log event: {0}", eventName);
            }
        }
        /// <summary>
        /// Both callers in this class pass null for count. Before init, the event is queued with
        /// the same dictionary reference, so later changes to that dictionary appear when it is
        /// replayed. SDK exceptions are logged, not rethrown.
        /// </summary>
        private static void LogFacebookEvent(string eventName, float? count = null, Dictionary<string, object> parameters = null)
        {
            try
            {
                if (_fbInitialized)
                {
                    FB.LogAppEvent(eventName, count, parameters);
                }
                else
                {
                    _facebookEvents.Add(new EventStruct
                    {
                        Event = eventName,
                        Parameters = parameters
                    });
                }
            }
            catch (Exception ex)
            {
                DebugManager.LogException(ex);
            }
        }
        private static void LogFirebaseEvent(string eventName, Dictionary<string, object> parameters = null)
        {
            try
            {
                if (FirebaseManager.IsComplete)
                {
                    if (parameters != null)
                    {
                        // Each value is flattened to a string Parameter, so numbers and booleans
                        // reach Firebase as text: 5 becomes "5" and true becomes "True".
                        var paramList = new List<Parameter>(parameters.Count);
                        foreach (var param in parameters)
                        {
                            if (param.Value != null)
                            {
                                var key = param.Key;
                                var value = param.Value.ToString();
                                paramList.Add(new Parameter(key, value));
                            }
                        }
                        FirebaseAnalytics.LogEvent(eventName, paramList.ToArray());
                    }
                    else
                    {
                        FirebaseAnalytics.LogEvent(eventName);
                    }
                }
                else
                {
                    // Queues the name together with the dictionary reference, and
                    // OnFirebaseInitialize replays it later.
                    _firebaseEvents.Add(new EventStruct
                    {
                        Event = eventName,
                        Parameters = parameters
                    });
                }
            }
            catch (Exception ex)
            {
                DebugManager.LogException(ex);
            }
        }
        /// <summary>
        /// There is no queue here: events raised before BranchManager.IsComplete are dropped.
        /// Values are sent as strings via ToString.
        /// </summary>
        private static void LogBranchEvent(string eventName, Dictionary<string, object> parameters = null)
        {
            if (BranchManager.IsComplete)
            {
                try
                {
                    BranchEvent eventBranch = new BranchEvent(eventName);
                    if (parameters != null)
                    {
                        foreach (var param in parameters)
                        {
                            if (param.Value != null)
                            {
                                eventBranch.AddCustomData(param.Key, param.Value.ToString());
                            }
                        }
                    }
                    Branch.sendEvent(eventBranch);
                }
                catch (Exception ex)
                {
                    DebugManager.LogException(ex);
                }
            }
        }

        private static void LogFacebookPurchase(decimal priceAmount, string priceCurrency, string packageName)
        {
            try
            {
                // Sent only once Facebook is initialized. Unlike regular events, purchases are not
                // queued, so a purchase made before init never reaches Facebook. The decimal price
                // is cast to float for the SDK.
                if (_fbInitialized)
                {
                    var parameters = new Dictionary<string, object>(3)
                    {
                        { "priceAmount", (float)priceAmount },
                        { "priceCurrency", priceCurrency},
                        { "packageName", packageName }
                    };
                    FB.LogPurchase((float)priceAmount, priceCurrency, parameters);
                }
            }
            catch (Exception ex)
            {
                DebugManager.LogException(ex);
            }
            DebugManager.Log("LogFacebookPurchase");
        }
        private static void LogFirebasePurchase(decimal priceAmount, string priceCurrency, string packageName)
        {
            try
            {
                var parameters = new Dictionary<string, object>(3)
                {
                    { "priceAmount", (float)priceAmount },
                    { "priceCurrency", priceCurrency},
                    { "packageName", packageName }
                };
                // Routed through LogFirebaseEvent, so this purchase is queued until Firebase
                // completes, and its price is sent as text.
                LogFirebaseEvent("in_app_purchase", parameters);
            }
            catch (Exception ex)
            {
                DebugManager.LogException(ex);
            }
            DebugManager.Log("LogFirebasePurchase");
        }
        private static void LogBranchPurchase(decimal priceAmount, string priceCurrency, string packageName)
        {
            if (BranchManager.IsComplete)
            {
                try
                {
                    // Sent only when priceCurrency parses as a BranchCurrencyType value, and this
                    // TryParse overload compares member names case-sensitively. Otherwise nothing
                    // goes to Branch, and only the trailing debug line runs.
                    if (Enum.TryParse<BranchCurrencyType>(priceCurrency, out var currency))
                    {
                        var eventBranch = new BranchEvent(BranchEventType.PURCHASE);
                        eventBranch.SetRevenue((float)priceAmount);
                        eventBranch.SetCurrency(currency);
                        eventBranch.AddCustomData("packageName", packageName);
                        // Alongside the float revenue, the exact decimal is also attached as its
                        // own string.
                        eventBranch.AddCustomData("priceAmount", priceAmount.ToString());
                        eventBranch.AddCustomData("priceCurrency", priceCurrency);
                        Branch.sendEvent(eventBranch);
                    }
                }
                catch (Exception ex)
                {
                    DebugManager.LogException(ex);
                }
            }
            DebugManager.Log("LogBranchPurchase");
        }
    }
}
