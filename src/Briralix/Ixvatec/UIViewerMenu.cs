/*
 * Drives the viewer's top menu. It wires the back, music and OK buttons and reacts to signals on
 * the shared bus to save and leave, show the win menu, slide the top buttons in and out, and fill
 * the progress slider. A back press goes to the back-button manager when an action is registered
 * under _backObject, otherwise to SaveBeforeBack. That fires SaveDataSignal, whose callback fires
 * EndViewerSignal, which runs LoadPreviousScene. Every listener and subscription is added in
 * Initialize, and GenerateScreen mode gets only the back button and the save and leave signals.
 */
using System;
using System.Collections;
using Briralix.Localization;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Zenject;

namespace Briralix.Ixvatec
{
    public class UIViewerMenu : MonoBehaviour, IInitializable, IDisposable
    {
        [SerializeField] private UIRectTransformTweenPosition _topTweener;
        [SerializeField] private Button _okButton;
        [SerializeField] private Button _musicButton;
        [SerializeField] private Button _backButton;
        [SerializeField] private Canvas _whiteOutImage;
        [SerializeField] private Slider _progressSlider;

        [Inject] private readonly SceneLoader _sceneLoader;
        [Inject] private readonly UIMusicMenu _musicMenu;
        [Inject] private readonly IAPManager _iapManager;
        [Inject] private readonly AdsManager _adsManager;
        [Inject] private readonly BackButtonManager _backButtonManager;
        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject] private readonly NativePopupManager _nativePopupManager;
        [Inject] private readonly CoroutineManager _coroutineManager;
        [Inject] private readonly GameConfig _gameConfig;
        [Inject] private readonly SignalBus _signalBus;

        /// <summary>
        /// Used only as the key this menu passes to the back-button manager to register, test and
        /// trigger its back action.
        /// </summary>
        private readonly object _backObject = new object();

        private AssetImage _assetImage;

        private AssetImage AssetImage
        {
            // Searches the scene on first access and caches the result, so later reads skip the
            // search.
            get { return _assetImage != null ? _assetImage : _assetImage = FindObjectOfType<AssetImage>(); }
        }

        /// <summary>
        /// Handle of the running slider animation, kept so a newer progress signal can stop it; set
        /// back to null when the animation ends.
        /// </summary>
        private Coroutine _progressCoroutine;

        public void Initialize()
        {
            _backButton.onClick.AddListener(OnBackButtonClick);
            _signalBus.Subscribe<EndViewerSignal>(LoadPreviousScene);
            _signalBus.Subscribe<SaveDataSignal>(OnSaveData);
            _signalBus.Subscribe<ContinueColoringImageSignal>(OnContinueColoringImage);
            // GenerateScreen mode skips everything below: no multi-touch, no tween or zoom
            // handling, no progress slider and no music or OK listeners.
            if (RuntimeGameConfig.ImageColoringMode != GameEnums.ImageColoringMode.GenerateScreen)
            {
                Input.multiTouchEnabled = true;
                _signalBus.Subscribe<PlayViewerTweenSignal>(PlayTopButtonsTween);
                _signalBus.Subscribe<OnSharingZoominSignal>(OnSharingZoomin);
                _signalBus.Subscribe<OnSharingZoomoutSignal>(OnSharingZoomout);
                // The slider follows ProgressImageSignal only when this remote flag is on; false
                // is the fallback passed here.
                if (_gameConfig.GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.enable_image_progress, false))
                {
                    _signalBus.Subscribe<ProgressImageSignal>(OnProgressImage);
                }
                _musicButton.onClick.AddListener(() =>
                {
                    AudioManager.PlayOneShot(GameEnums.Sounds.buttonClick);
                    _musicMenu.Open();
                });
                _okButton.onClick.AddListener(() =>
                {
                    // Both branches play the same sound and differ only in the win menu status:
                    // FinishColoring when CheckGlobalProgress returns true, AlreadyStarted
                    // otherwise.
                    if (AssetImage.CheckGlobalProgress())
                    {
                        AudioManager.PlayOneShot(GameEnums.Sounds.newLayer);
                        _signalBus.Fire(new ShowWinMenuSignal(GameEnums.SharingMenuStatus.FinishColoring));
                    }
                    else
                    {
                        AudioManager.PlayOneShot(GameEnums.Sounds.newLayer);
                        _signalBus.Fire(new ShowWinMenuSignal(GameEnums.SharingMenuStatus.AlreadyStarted));
                    }
                });
            }
        }

        public void Dispose()
        {
            // Turns off the multi-touch enabled in Initialize; it runs in every mode, so
            // GenerateScreen also ends with it off.
            Input.multiTouchEnabled = false;
        }

        private void OnBackButtonClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.buttonClick);
            // A registered action takes precedence, such as the one PlayTopButtonsTween adds once
            // the top buttons are fully shown; without one, the save and leave path runs directly.
            if (_backButtonManager.HasAction(_backObject))
            {
                _backButtonManager.OnClick(_backObject);
            }
            else
            {
                SaveBeforeBack();
            }
        }

        private void PlayTopButtonsTween(PlayViewerTweenSignal signal)
        {
            // Only the full tween, fired after the splash screen hides, registers the back action
            // and slides the buttons in; the earlier partial signal does nothing here.
            if (signal.Full)
            {
                _backButtonManager.AddAction(SaveBeforeBack, _backObject, 1);
            }
            if (!TutorialManager.Activate && signal.Full)
            {
                _topTweener.Play(true, _coroutineManager);
            }
        }

        private void LoadPreviousScene()
        {
            // Subscribers and tutorial users leave at once. Everyone else gets the interstitial
            // check first unless ChooseAutoSavingImages is set, with the scene change passed as
            // its completion callback.
            if (!_iapManager.HasSubscription() && !TutorialManager.Activate)
            {
                if (!UserPrefsManager.GetBoolean(GameEnums.UserPrefsKeys.ChooseAutoSavingImages))
                {
                    var placement = _gameConfig.GetRemoteConfigValue(GameEnums.RemoteConfigs.show_inters,
                        AdsManager.InterstitialType.Interstitial);
                    _adsManager.CheckAndPlayInterstitial(true, AdsManager.InterstitialPlacement.EndColoring,
                        placement, _sceneLoader.BackToPreviousScene);
                }
                else
                {
                    _sceneLoader.BackToPreviousScene();
                }
            }
            else
            {
                _sceneLoader.BackToPreviousScene();
            }
        }

        private void OnProgressImage(ProgressImageSignal signal)
        {
            // GreenMode sets the slider at once. Otherwise a coroutine animates it, and any
            // earlier one is stopped first so two animations never drive the same slider.
            if (!_runtimeGameConfig.Settings.GreenMode)
            {
                if (_progressCoroutine != null)
                {
                    _coroutineManager.StopCoroutine(_progressCoroutine);
                }

                _progressCoroutine =
                    _coroutineManager.StartCoroutine(OnProgressSetCoroutine(signal.Progress, 0.25f));
            }
            else
            {
                _progressSlider.value = signal.Progress;
            }
        }

        /// <summary>
        /// Raises the slider by speed per second until it reaches the target; at 0.25, a climb from
        /// 0.2 to 0.7 takes two seconds. The last frame can pass the target slightly, and a target
        /// below the current value leaves the slider unchanged because the loop never runs.
        /// </summary>
        protected virtual IEnumerator OnProgressSetCoroutine(float progress, float speed)
        {
            while (_progressSlider.value < progress)
            {
                _progressSlider.value += Time.deltaTime * speed;
                yield return null;
            }
            _progressCoroutine = null;
        }

        private void OnSharingZoomin()
        {
            if (!TutorialManager.Activate)
            {
                _topTweener.Play(false, _coroutineManager);
            }
        }

        private void OnSharingZoomout()
        {
            if (!TutorialManager.Activate)
            {
                _topTweener.Play(true, _coroutineManager);
            }
        }

        private void OnContinueColoringImage(ContinueColoringImageSignal signal)
        {
            // Only a refusal to continue acts: the data is saved first, and the save callback
            // switches the mode to Restart and reloads the viewer for the same image key in
            // Restart mode.
            if (!signal.Continue)
            {
                _signalBus.Fire(new SaveDataSignal(() =>
                {
                    RuntimeGameConfig.ImageColoringMode = GameEnums.ImageColoringMode.Restart;
                    _sceneLoader.LoadViewer(RuntimeGameConfig.ImageItemKey, false,
                        GameEnums.ImageColoringMode.Restart.ToString());
                }, true));
            }
        }

        public void SaveBeforeBack()
        {
            // In the tutorial with no image list or exactly one image, back goes to the main menu
            // when online or shows an error popup when offline. SaveBeforeBack is then registered
            // again under _backObject, so the next press reaches it through the manager. Otherwise
            // the data is saved and the save callback fires EndViewerSignal, which runs
            // LoadPreviousScene.
            if (TutorialManager.Activate && (_runtimeGameConfig.Images.Images == null ||
                _runtimeGameConfig.Images.Images.Count == 1))
            {
                if (InternetManager.CheckInternetConnection())
                {
                    _sceneLoader.LoadScene(GameEnums.Scenes.Menu);
                }
                else
                {
                    _nativePopupManager.ShowPopup(LocalizationKey.error_message_title,
                        LocalizationKey.error_message_cantload, LocalizationKey.ok);
                }
                _backButtonManager.AddAction(SaveBeforeBack, _backObject, 1);
            }
            else
            {
                _signalBus.Fire(new SaveDataSignal(() => _signalBus.Fire<EndViewerSignal>(), true));
            }
        }

        private void OnSaveData(SaveDataSignal signal)
        {
            // A finishing save turns on the white-out canvas; other saves leave it as it is.
            if (signal.Finish)
            {
                _whiteOutImage.enabled = true;
            }
        }
    }
}
