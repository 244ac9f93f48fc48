/*
 * Runs the settings tab: togglers mirror fields of the runtime settings object, buttons open
 * support, sharing, policy, tutorial and store pages, and developer tools sit on the same page.
 * Awake registers click listeners, and Initialize, called through Zenject's IInitializable, gives
 * each toggler its current value and a callback that writes changes back. Activate and Deactivate
 * bracket the page's visibility: activation shows the games list if it initialized and refreshes
 * the sync toggle, while deactivation saves the settings. The debug-mode and clear-cache actions
 * fire only after ten taps on their button within a three-second window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Crashlytics = Fabric.Crashlytics.Crashlytics;
using Zenject;
using System.IO;
using System.Linq;
using Briralix.Localization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace Briralix.Ixvatec
{
    public class UISettingsMenu : UIMainTabPage, IInitializable
    {
        [SerializeField, Header("Togglers")]
        private UISettingsToggler _vibrationRightToggler;
        [SerializeField]
        private UISettingsToggler _vibrationWrongToggler;
        [SerializeField]
        private UISettingsToggler _oneHandToggler;
        [SerializeField]
        private UISettingsToggler _soundsToggler;
        [SerializeField]
        private UISettingsToggler _musicsToggler;
        [SerializeField]
        private UISettingsToggler _greenModeToggler;
        [SerializeField]
        private UISettingsToggler _hideCompletedToggler;
        [SerializeField]
        private UISettingsToggler _syncEnableToggler;
        [SerializeField]
        private UISettingsToggler _hintEnableToggler;
        [SerializeField]
        private UISettingsToggler _doubleClickEnableToggler;

        [SerializeField, Header("Buttons")]
        private Button _contactUsButton;
        [SerializeField]
        private Button _helpCenterButton;
        [SerializeField]
        private Text _zendeskMessagesCountText;
        [SerializeField]
        private Button _tutorialButton;
        [SerializeField]
        private Button _shareButton;
        [SerializeField]
        private Button _policyButton;
        [SerializeField]
        private Button _restorePurchasesButton;
        [SerializeField]
        private Button _ourAppsButton;

        [SerializeField, Header("DevButtons")]
        private Button _developmentModeButton;
        [SerializeField]
        private Button _clearCache, _devDailyRewardButton, _devUnlockImageButton, _devRateUsButton, _devNotificationButton, _devCrashButton, _devSignal5Button, _devSignal6Button, _devSignal7Button, _devSignal11Button, _devSubscribeSuccessButton, _devSubscribeErrorButton, _devBannerAfterGdprButton;

        /// <summary>
        /// Taps counted per developer button; an entry is removed when its window expires short of
        /// ten taps or when its action runs, so counting restarts from zero.
        /// </summary>
        private readonly Dictionary<DevelopmentButton, int> _developmentButtonsClickCount = new Dictionary<DevelopmentButton, int>();

        /// <summary>
        /// The pending three-second window coroutine per button; a new one starts only when none is
        /// stored, so each button has at most one window running.
        /// </summary>
        private readonly Dictionary<DevelopmentButton, Coroutine> _developmentButtonsActivatorCoroutine = new Dictionary<DevelopmentButton, Coroutine>();

        [Inject]
        private readonly GameConfig _gameConfig;
        [Inject]
        private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject]
        private readonly SceneLoader _sceneLoader;
        [Inject]
        private readonly UIOurGamesList _ourGamesList;
        [Inject]
        private readonly CoroutineManager _coroutineManager;
        [Inject]
        private readonly ZendeskManager _zendeskManager;
        [Inject]
        private readonly SignalBus _signalBus;
        [Inject]
        private readonly AdsManager _adsManager;
        [Inject]
        private readonly UIPaidBannerManager _paidBannerManager;

        /// <summary>
        /// Set from the games list's initialize callback; while false this page never shows or
        /// hides the list.
        /// </summary>
        private bool _initializedOurGames;
        /// <summary>
        /// Marks that a support screen was opened with the banner hidden, so resuming the app
        /// restores the banner once.
        /// </summary>
        private bool _openZendesk;
        /// <summary>
        /// True between Activate and Deactivate; OnGUI draws its debug button only while set.
        /// </summary>
        private bool _active;

        /// <summary>
        /// Keys for the per-button tap counters and window coroutines.
        /// </summary>
        internal enum DevelopmentButton : byte
        {
            DEBUG_MODE = 0,
            CLEAR_CACHE = 1
        }

        private void OnChangeDevModeClick()
        {
            OnDevelopmentButtonClick(DevelopmentButton.DEBUG_MODE, DevelopmentModeActivate);
        }

        private void OnClearCacheClick()
        {
            OnDevelopmentButtonClick(DevelopmentButton.CLEAR_CACHE, ClearCacheActivate);
        }

        private void OnDailyRewardClick()
        {
            _signalBus.Fire(new CheckDailyRewardSignal(true));
        }

        /// <summary>
        /// Unlocks the first image that is not unlocked yet. When all are unlocked, FirstOrDefault
        /// yields a default pair whose Value is null, so nothing happens; the unlocked-image signal
        /// fires only if UnlockImage reports success.
        /// </summary>
        private void OnUnlockHiddenImageClick()
        {
            var unlockImage = _runtimeGameConfig.Images.Images
                .FirstOrDefault(i => !_runtimeGameConfig.IsUnlockedImage(i.Key));
            if (unlockImage.Value != null)
            {
                if (_runtimeGameConfig.UnlockImage(unlockImage.Key, "development", false))
                {
                    _signalBus.TryFire<CheckUnlockedImageSignal>();
                }
            }
        }

        private void OnShowRateUsDialogClick()
        {
            // Remote config decides whether the native review dialog is used; this path never
            // forces the dialog.
            bool useNativeRateUs = _gameConfig.GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.show_native_review);
            bool force = false;

            _signalBus.Fire(new ShowRateUsDialogSignal(useNativeRateUs, force));
        }

        private void OnTestNotificationClick()
        {
            // Schedules a local notification of the daily-reward type five seconds from now.
            LocalPushesManager.CreateNotification(
                2100,
                DateTime.Now.AddSeconds(5),
                "Test",
                "🦄🌼🌸😈👶🏻🌺",
                GameEnums.NotificationType.DailyReward);
        }

        private void OnSubscriptionSuccessClick()
        {
            _signalBus.Fire(new OnBuySubscriptionSuccessfulSignal());
        }

        private void OnSubscriptionErrorClick()
        {
            _signalBus.Fire(new OnBuySubscriptionErrorSignal());
        }

        private void OnBannerAfterGdprClick()
        {
            // The banner result is only logged, and the test placement is used.
            _paidBannerManager.OpenAfterGdprBanner(result =>
            {
                DebugManager.LogFormat("AfterGdprBanner: result {0}", result);
            }, GameEnums.BannerPlacements.test);
        }

        /// <summary>
        /// Every button is optional and null-checked. Most developer buttons have their parent
        /// object shown only in debug builds; the debug-mode and clear-cache buttons stay visible
        /// and are gated by the ten-tap counter instead.
        /// </summary>
        private void InitializeDevButtons()
        {
            if (_developmentModeButton != null)
            {
                _developmentModeButton.onClick.AddListener(OnChangeDevModeClick);
            }

            if (_clearCache != null)
            {
                _clearCache.onClick.AddListener(OnClearCacheClick);
            }

            if (_devDailyRewardButton != null)
            {
                _devDailyRewardButton.transform.parent.gameObject.SetActive(DebugModeManager.isDebugBuild);
                _devDailyRewardButton.onClick.AddListener(OnDailyRewardClick);
            }

            if (_devUnlockImageButton != null)
            {
                _devUnlockImageButton.transform.parent.gameObject.SetActive(DebugModeManager.isDebugBuild);
                _devUnlockImageButton.onClick.AddListener(OnUnlockHiddenImageClick);
            }

            if (_devCrashButton != null)
            {
                _devCrashButton.transform.parent.gameObject.SetActive(DebugModeManager.isDebugBuild);
                // The crash button uses Crashlytics.Crash directly as its listener.
                _devCrashButton.onClick.AddListener(Crashlytics.Crash);
            }

            if (_devSignal5Button != null)
            {
                // Visibility and wiring of the signal buttons happen in SetSignalSender, which
                // applies the same debug-build rule.
                SetSignalSender(_devSignal5Button, 5);
            }

            if (_devSignal6Button != null)
            {
                SetSignalSender(_devSignal6Button, 6);
            }

            if (_devSignal7Button != null)
            {
                SetSignalSender(_devSignal7Button, 7);
            }

            if (_devSignal11Button != null)
            {
                SetSignalSender(_devSignal11Button, 11);
            }

            if (_devRateUsButton != null)
            {
                _devRateUsButton.transform.parent.gameObject.SetActive(DebugModeManager.isDebugBuild);
                _devRateUsButton.onClick.AddListener(OnShowRateUsDialogClick);
            }

            if (_devNotificationButton != null)
            {
                _devNotificationButton.transform.parent.gameObject.SetActive(DebugModeManager.isDebugBuild);
                _devNotificationButton.onClick.AddListener(OnTestNotificationClick);
            }

            if (_devSubscribeSuccessButton != null)
            {
                _devSubscribeSuccessButton.transform.parent.gameObject.SetActive(DebugModeManager.isDebugBuild);
                _devSubscribeSuccessButton.onClick.AddListener(OnSubscriptionSuccessClick);
            }

            if (_devSubscribeErrorButton != null)
            {
                _devSubscribeErrorButton.transform.parent.gameObject.SetActive(DebugModeManager.isDebugBuild);
                _devSubscribeErrorButton.onClick.AddListener(OnSubscriptionErrorClick);
            }

            if (_devBannerAfterGdprButton != null)
            {
                _devBannerAfterGdprButton.transform.parent.gameObject.SetActive(DebugModeManager.isDebugBuild);
                _devBannerAfterGdprButton.onClick.AddListener(OnBannerAfterGdprClick);
            }
        }

        /// <summary>
        /// Counts a tap and runs the action on the tenth within the window. For example, the first
        /// tap sets count 1 and starts the three-second coroutine, and taps 2 to 9 only increment.
        /// If the tenth arrives before the coroutine finishes, the coroutine is stopped, its entry
        /// removed and the callback runs at once. If the window ends first, the coroutine clears
        /// the count.
        /// </summary>
        private void OnDevelopmentButtonClick(DevelopmentButton button, Action callback)
        {
            int count = 0;
            // TryGetValue leaves count at 0 for a button with no entry, so the first tap becomes
            // 1.
            _developmentButtonsClickCount.TryGetValue(button, out count);
            count++;
            _developmentButtonsClickCount[button] = count;

            Coroutine coroutine = null;
            _developmentButtonsActivatorCoroutine.TryGetValue(button, out coroutine);

            if (count < 10)
            {
                if (coroutine == null)
                {
                    coroutine = _coroutineManager.StartCoroutine(DevelopmentButtonActivatorCoroutine(button, callback));
                    _developmentButtonsActivatorCoroutine[button] = coroutine;
                }
            }
            else
            {
                // The window entry is removed along with stopping it, so the next first tap can
                // start a new window.
                if (coroutine != null)
                {
                    _coroutineManager.StopCoroutine(coroutine);
                    if (_developmentButtonsActivatorCoroutine.ContainsKey(button))
                    {
                        _developmentButtonsActivatorCoroutine.Remove(button);
                    }
                }
                callback();
            }
        }

        /// <summary>
        /// Waits three seconds after the first tap. It then clears a count still below ten so the
        /// next tap starts a fresh sequence, or it runs the action if ten was reached. Removing its
        /// own entry at the end lets the next first tap start a new window.
        /// </summary>
        private IEnumerator DevelopmentButtonActivatorCoroutine(DevelopmentButton button, Action callback)
        {
            yield return new WaitForSeconds(3);

            int count = 0;
            _developmentButtonsClickCount.TryGetValue(button, out count);
            if (count < 10)
            {
                if (_developmentButtonsClickCount.ContainsKey(button))
                {
                    _developmentButtonsClickCount.Remove(button);
                }
            }
            else
            {
                callback();
            }

            if (_developmentButtonsActivatorCoroutine.ContainsKey(button))
            {
                _developmentButtonsActivatorCoroutine.Remove(button);
            }
        }

        /// <summary>
        /// Clears the tap count first so a later sequence starts from zero, then flips the manual
        /// debug flag, logs the new state and reloads the Initialization scene.
        /// </summary>
        private void DevelopmentModeActivate()
        {
            if (_developmentButtonsClickCount.ContainsKey(DevelopmentButton.DEBUG_MODE))
            {
                _developmentButtonsClickCount.Remove(DevelopmentButton.DEBUG_MODE);
            }

            DebugModeManager.SetDebug(!DebugModeManager.isManualDebugBuild);

            DebugManager.LogFormat("DevelopmentMode: {0}", DebugModeManager.isManualDebugBuild);

            _sceneLoader.LoadScene(GameEnums.Scenes.Initialization);
        }

        /// <summary>
        /// Clears its tap count, requests the Initialization scene, then deletes the whole
        /// persistent data folder and every PlayerPrefs key. A failure while deleting the folder is
        /// logged and does not stop the PlayerPrefs wipe, which is saved immediately.
        /// </summary>
        private void ClearCacheActivate()
        {
            if (_developmentButtonsClickCount.ContainsKey(DevelopmentButton.CLEAR_CACHE))
            {
                _developmentButtonsClickCount.Remove(DevelopmentButton.CLEAR_CACHE);
            }

            DebugManager.LogFormat("ClearCache: {0}", true);

            _sceneLoader.LoadScene(GameEnums.Scenes.Initialization);

            try
            {
                if (Directory.Exists(Application.persistentDataPath))
                {
                    Directory.Delete(Application.persistentDataPath, true);
                }
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }

            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Shows the button's parent only in debug builds. On click it asks Android's Process class
        /// for the app's own process id and sends that process the given signal number, so the
        /// button acts on this process itself.
        /// </summary>
        private void SetSignalSender(Button button, int id)
        {
            button.transform.parent.gameObject.SetActive(DebugModeManager.isDebugBuild);

            button.onClick.AddListener(() =>
            {
                var cls = new AndroidJavaClass("android.os.Process");

                int pid = cls.CallStatic<int>("myPid");
                cls.CallStatic("sendSignal", pid, id);
            });
        }

        /// <summary>
        /// Draws an immediate-mode Clear Cloud button while the page is active, manual debug mode
        /// is on and sync is enabled; pressing it finds the scene's CloudHandler and deletes all of
        /// its records.
        /// </summary>
        private void OnGUI()
        {
            if (_active)
            {
                if (DebugModeManager.isManualDebugBuild && _runtimeGameConfig.Settings.SyncEnable)
                {
                    if (GUI.Button(new Rect(50, 50, 200, 40), "Clear Cloud"))
                    {
                        FindObjectOfType<Briralix.CloudHelper.CloudHandler>().DeleteAllRecords();
                    }
                }
            }
        }

        private void OnValidate()
        {
        }

        /// <summary>
        /// The games list is shown only if its initialization reported success. The sync toggler is
        /// re-read from the settings on every activation, unlike the other togglers, which get
        /// their values once in Initialize.
        /// </summary>
        public override void Activate()
        {
            if (_ourGamesList != null && _initializedOurGames)
            {
                _ourGamesList.gameObject.SetActive(true);
            }

            if (_syncEnableToggler != null)
            {
                _syncEnableToggler.IsEnable = _runtimeGameConfig.Settings.SyncEnable;
            }

            _active = true;

            base.Activate();
            
            AnalyticsManager.LogSettingsShown();
        }

        /// <summary>
        /// Toggler callbacks only change the in-memory settings, so they are saved each time the
        /// page is hidden.
        /// </summary>
        public override void Deactivate()
        {
            _active = false;
            
            base.Deactivate();

            _runtimeGameConfig.SaveSettings(true);
        }

        /// <summary>
        /// When the page's status turns false the games list is hidden again, mirroring Activate,
        /// which shows it.
        /// </summary>
        protected override void OnStatusChanged(bool status)
        {
            base.OnStatusChanged(status);
            if (!status)
            {
                if (_ourGamesList != null && _initializedOurGames)
                {
                    _ourGamesList.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The restore-purchases button's parent is always hidden. Both vibration togglers are
        /// disabled when the device reports no vibration support.
        /// </summary>
        private void InitializeButtons()
        {
            if (_restorePurchasesButton != null)
            {
                _restorePurchasesButton.transform.parent.gameObject.SetActive(false);
            }

            if (_contactUsButton != null)
            {
                _contactUsButton.onClick.AddListener(OnContactUsClick);
            }

            if (_helpCenterButton != null)
            {
                _helpCenterButton.onClick.AddListener(OnHelpCenterClick);
            }

            if (_shareButton != null)
            {
                _shareButton.onClick.AddListener(OnShareClick);
            }

            if (_tutorialButton != null)
            {
                _tutorialButton.onClick.AddListener(OnTutorialClick);
            }

            if (_ourAppsButton != null)
            {
                _ourAppsButton.onClick.AddListener(OnOurAppsButtonClick);
            }

            if (_policyButton != null)
            {
                _policyButton.onClick.AddListener(OnPolicyClick);
            }

            if (!VibroWrapper.IsVibroAvailable())
            {
                if (_vibrationRightToggler != null)
                {
                    _vibrationRightToggler.Disable();
                }

                if (_vibrationWrongToggler != null)
                {
                    _vibrationWrongToggler.Disable();
                }
            }
        }

        /// <summary>
        /// Registers button listeners once; toggler values and the games list are set up in
        /// Initialize.
        /// </summary>
        private void Awake()
        {
            InitializeButtons();
            InitializeDevButtons();
        }

        /// <summary>
        /// Gives each present toggler its current setting, the coroutine manager and a callback
        /// that writes the new value back into the runtime settings.
        /// </summary>
        public void Initialize()
        {
            if (_vibrationRightToggler != null)
            {
                _vibrationRightToggler.Initialize(_runtimeGameConfig.Settings.VibrationRight, _coroutineManager, result => { _runtimeGameConfig.Settings.VibrationRight = result; });
            }

            if (_vibrationWrongToggler != null)
            {
                _vibrationWrongToggler.Initialize(_runtimeGameConfig.Settings.VibrationWrong, _coroutineManager, result => { _runtimeGameConfig.Settings.VibrationWrong = result; });
            }

            if (_oneHandToggler != null)
            {
                _oneHandToggler.Initialize(_runtimeGameConfig.Settings.OneHandControl, _coroutineManager, result => { _runtimeGameConfig.Settings.OneHandControl = result; });
            }

            if (_soundsToggler != null)
            {
                _soundsToggler.Initialize(_runtimeGameConfig.Settings.Sounds, _coroutineManager, result => { _runtimeGameConfig.Settings.Sounds = result; });
            }

            if (_musicsToggler != null)
            {
                _musicsToggler.Initialize(_runtimeGameConfig.Settings.Musics, _coroutineManager, result => { _runtimeGameConfig.Settings.Musics = result; });
            }

            if (_greenModeToggler != null)
            {
                // Green mode, hide-completed and sync also fire a signal carrying the new value
                // after the setting is written, so other listeners can react.
                _greenModeToggler.Initialize(_runtimeGameConfig.Settings.GreenMode, _coroutineManager, result =>
                {
                    _runtimeGameConfig.Settings.GreenMode = result;
                    _signalBus.Fire(new GreenModeToggleSignal(result));
                });
            }

            if (_hideCompletedToggler != null)
            {
                _hideCompletedToggler.Initialize(_runtimeGameConfig.Settings.HideCompleted, _coroutineManager, result =>
                {
                    _runtimeGameConfig.Settings.HideCompleted = result;
                    _signalBus.Fire(new HideCompletedToggleSignal(result));
                });
            }

            if (_syncEnableToggler != null)
            {
                _syncEnableToggler.Initialize(_runtimeGameConfig.Settings.SyncEnable, _coroutineManager, result =>
                {
                    _runtimeGameConfig.Settings.SyncEnable = result;
                    _signalBus.Fire(new SyncEnableToggleSignal(result));
                });
            }

            if (_hintEnableToggler != null)
            {
                _hintEnableToggler.Initialize(_runtimeGameConfig.Settings.HintsEnable, _coroutineManager, result => { _runtimeGameConfig.Settings.HintsEnable = result; });
            }

            if (_doubleClickEnableToggler != null)
            {
                _doubleClickEnableToggler.Initialize(_runtimeGameConfig.Settings.DoubleClickEnable, _coroutineManager, result => { _runtimeGameConfig.Settings.DoubleClickEnable = result; });
            }

            if (_ourGamesList != null)
            {
                // The list is keyed by the OurGames mode name; its callback result decides whether
                // Activate and OnStatusChanged show or hide it.
                _ourGamesList.Initialize(GameEnums.ImageListMode.OurGames.ToString(), _runtimeGameConfig.OurGames.Items, result => { _initializedOurGames = result; });
            }

            // Message-count updates arrive through this subscription and drive the badge.
            _signalBus.Subscribe<OnZendeskMessageCountUpdateSignal>(OnZendeskMessageCountUpdate);
        }

        private void OnZendeskMessageCountUpdate(OnZendeskMessageCountUpdateSignal signal)
        {
            OnZendeskMessageCountUpdate(signal.CountMessages);
        }

        /// <summary>
        /// A positive count shows the badge with the number, for example 3 shows "3"; zero or a
        /// negative count hides the badge's parent.
        /// </summary>
        private void OnZendeskMessageCountUpdate(int count)
        {
            if (count > 0)
            {
                _zendeskMessagesCountText.text = count.ToString();
                _zendeskMessagesCountText.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                _zendeskMessagesCountText.transform.parent.gameObject.SetActive(false);
            }
        }

        private void OnRestorePurchasesClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.Buttons);
            IAPManager.RestorePurchases();
            AnalyticsManager.LogSettingsPurchasesRestored(string.Empty, "settings");
        }

        private void OnShareClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.Buttons);
            // Shares the localized text after remote-config values are substituted into it, with a
            // localized subject and the text/html type.
            NativeShare.Share(ILocalizationWrapper.ReplaceRemoteConfigValues(LocalizationManager.GetValue(LocalizationKey.sharing_text_new)), null, null, LocalizationManager.GetValue(LocalizationKey.sharing_subject), "text/html", true, "Select sharing app");
            AnalyticsManager.LogSettingsSharingApp();
        }

        private void OnOurAppsButtonClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.Buttons);
            // Nothing opens and nothing is logged when the games config has no links.
            if (_runtimeGameConfig.OurGames.Links != null)
            {
                InternetManager.OpenURL(_runtimeGameConfig.OurGames.Links.Android);
                AnalyticsManager.LogSettingsAboutUsTapped();
            }
        }

        private void OnPolicyClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.Buttons);

            // An empty string is the default when remote config has no policy URL.
            string url = _gameConfig.GetRemoteConfigValue(GameEnums.RemoteConfigs.privacy_and_terms_policy_url, "");

            InternetManager.OpenURL(url);
            AnalyticsManager.LogSettingsPrivacyTapped();
        }

        private void OnTutorialClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.Buttons);
            // Static view state is set to Tutorial and Restart before the viewer loads the
            // configured tutorial image; TutorialComplete is incremented on every open.
            RuntimeGameConfig.CategoryItemKey = GameEnums.ImageListMode.Tutorial.ToString();
            RuntimeGameConfig.ViewMode = GameEnums.ImageListMode.Tutorial;
            RuntimeGameConfig.ImageColoringMode = GameEnums.ImageColoringMode.Restart;
            _sceneLoader.LoadViewer(_gameConfig.GetGameConfigValue(GameEnums.GameConfigs.tutorial_png,""), false, TransitionSource.settings);
            _runtimeGameConfig.UserData.TutorialComplete++;
            AnalyticsManager.LogSettingsTutorialTapped();
        }

        private void OnContactUsClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.Buttons);
            // The banner stays hidden while the support screen is up; OnApplicationPause shows it
            // again once the app resumes.
            _openZendesk = true;
            _adsManager.HideBanner();
            _zendeskManager.ContactUs();
            AnalyticsManager.LogSettingsContactUsTapped();
        }

        private void OnHelpCenterClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.Buttons);
            _openZendesk = true;
            _adsManager.HideBanner();
            _zendeskManager.OpenHelp();
            AnalyticsManager.LogSettingsHelpCenterTapped();
        }

        /// <summary>
        /// Runs on resume, when pauseStatus is false. The flag is cleared first, so the banner is
        /// restored only once per support visit.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                if (_openZendesk)
                {
                    _openZendesk = false;
                    _adsManager.ShowBanner();
                }
            }
        }
    }
}
