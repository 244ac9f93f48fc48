/*
 * Drives the win/share menu that appears after finishing a picture in the viewer scene, or after
 * picking an image from a list elsewhere. Initialize subscribes to a different open signal
 * depending on the scene. Each Open overload sets a status, which decides the visible buttons and
 * the title, picks the next-image suggestions, and scrolls the snap view to page 0. The
 * zoom-in-finished signal then starts the panel tweens, may fire the rate-us dialog and, in the
 * viewer, starts the finish replay and possibly a video recording. Sharing builds a watermarked
 * JPG from a lazily fetched texture, saves it and passes its path to the native share sheet. Close
 * cancels any recording before OnClose resets the shared flags and fires the zoom-out signal.
 */
namespace Briralix.Ixvatec
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using JetBrains.Annotations;
    using Briralix.Localization;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class UIWinMenu : MonoBehaviour, IInitializable {
        /// <summary>
        /// Page 0 is the open state: OpenCoroutine snaps to page 0, OnClose snaps to page 1, and
        /// HasClose reads the current page.
        /// </summary>
        [SerializeField] private UnityEngine.UI.Extensions.ScrollSnapBase _scrollSnap;
        [SerializeField] private MaskableGraphic _backgroundImage;
        [SerializeField] private Text _titleText;
        [SerializeField] private Color _titleCompletedColor;
        [SerializeField] private Color _titleInprogressColor;
        [SerializeField] private Image _titleBackground;
        [SerializeField] private Color _titleCompletedBackgroundColor;
        [SerializeField] private Color _titleInprogressBackgroundColor;
        [SerializeField] private UIImageItem _leftNextItem;
        [SerializeField] private UIImageItem _rightNextItem;
        [Header("")]
        [SerializeField] private Button _restartButton;
        [SerializeField] private Button _deleteButton;
        [SerializeField] private Button _continueButton;
        [SerializeField] private Button _replayButton;
        [SerializeField] private Button _nextButton;
        [SerializeField] private RectTransform _gridRect;
        [SerializeField] private RectTransform _gridContent;
        [SerializeField] private MaskableGraphic _blockImage;
        [Header("Image panel")]
        [SerializeField] private Button _closeButton;
        [SerializeField] private GameObject _premiumImage;
        /// <summary>
        /// Played together when the zoom-in finishes and stopped together in OnClose.
        /// </summary>
        [SerializeField] private UICanvasAlphaTween[] _canvasTweeners;
        [SerializeField] private UIWatermarkElement _watermark;
        [Header("SharingButtons")]
        [SerializeField] private UISharingButton _nativeShareButton;
        [SerializeField] private CanvasGroup _hashtagCanvasGroup;
        [SerializeField] private Text _nextImagesText;
        [Header("Premium tweeners")]
        [SerializeField] private UIImageColorTween[] _premiumColorTweeners;

        [Inject] private readonly GameConfig _gameConfig;
        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject] private readonly CoroutineManager _coroutineManager;
        [Inject] private readonly FileManager _fileManager;
        /// <summary>
        /// The optional dependencies may be null. The zoom, screenshot camera and capture manager
        /// are used without checks in CreateScreenCapture, which the texture getter calls while
        /// _overwrite is true.
        /// </summary>
        [InjectOptional] private readonly ViewerCameraManager _pinchZoom;
        [InjectOptional] private readonly ScreenshotCamera _screenshotCamera;
        [InjectOptional] private readonly ScreenCaptureManager _screenCaptureManager;
        /// <summary>
        /// Whether this is null, not TutorialManager.Activate, selects the close, continue and
        /// restart behaviour.
        /// </summary>
        [InjectOptional] private readonly TutorialManager _tutorialManager;
        [Inject] private readonly IAPManager _iapManager;
        [Inject] private readonly UIBlackoutImage _blur;
        [Inject] private readonly UIPaidBannerManager _paidBanner;
        [Inject] private readonly AdsManager _adsManager;
        [Inject] private readonly BackButtonManager _backButtonManager;
        [Inject] private readonly SceneLoader _sceneLoader;
        [Inject] private readonly NativePopupManager _nativePopupManager;
        [Inject] private readonly UIPremiumImageBanner _premiumImageBanner;
        /// <summary>
        /// Used only after canRecordVideo passes or while currentVideoRecord is true.
        /// </summary>
        [InjectOptional] private readonly VideoRecorder _videoRecorder;
        [Inject] private readonly SignalBus _signalBus;

        /// <summary>
        /// Slot 0 feeds the left suggestion and slot 1 the right one. CheckNextImage refills them
        /// only when both are null, and OnClose clears them, so the suggestions stay fixed while
        /// the menu is open.
        /// </summary>
        private readonly ImageModel[] _nextImages = new ImageModel[2];
        private Coroutine _hashtagCoroutine;
        private bool _hasClose;
        /// <summary>
        /// Identity key for this menu's back-button action. The close button and OpenCoroutine both
        /// use it, so tapping close and pressing back reach OnCloseClick the same way.
        /// </summary>
        private readonly object _backObject = new object();
        /// <summary>
        /// Cache behind the texture property. When _overwrite is true it holds a screen capture
        /// that this class owns and destroys in Close and OnDestroy.
        /// </summary>
        private Texture2D _texture;
        /// <summary>
        /// Texture provider passed with ShowWinMenuWithImageSignal. It is invoked again on each
        /// texture access while _overwrite is false.
        /// </summary>
        private System.Func<Texture> _getTexture;
        private GameEnums.SharingMenuStatus _currentStatus;
        /// <summary>
        /// True when the texture comes from CreateScreenCapture, false when it comes from
        /// _getTexture. This decides caching, watermark handling and destruction.
        /// </summary>
        private bool _overwrite;
        /// <summary>
        /// Target of the Next button, set by CheckNextImage from GetNextImage. It is empty when no
        /// candidate remains.
        /// </summary>
        private string _nextLuckImageId;
        /// <summary>
        /// Tracks whether the watermark is currently drawn into _texture, so an owned capture is
        /// watermarked only once.
        /// </summary>
        private bool _addedWatermark;
        private bool _gameScene;
        /// <summary>
        /// Set when the zoom-in finishes and cleared on zoom-out. OnSelectionChangeEndEvent starts
        /// recording only while it is set.
        /// </summary>
        private bool _zoominComplete;
        /// <summary>
        /// Cleared on every open and filled when a recording stops after the replay. canShareVideo
        /// needs it to be non-empty.
        /// </summary>
        private string _videoFilePath;
        /// <summary>
        /// Prevents a second replay signal while a replay started by PlayReplay is still running.
        /// OnColoringReplayFinish clears it.
        /// </summary>
        private bool _currentShowingFinishAnimation;
        private bool _currentVideoRecord;

        /// <summary>
        /// Depends on the scroll page rather than the _hasClose field, so assigning _hasClose does
        /// not change what Close checks.
        /// </summary>
        public bool HasClose => _scrollSnap.CurrentPage == 0;

        /// <summary>
        /// If _overwrite is true, the first access captures the screen and later accesses return
        /// the cache. If it is false, every access calls _getTexture again and casts the result to
        /// Texture2D, so a provider returning another Texture subclass throws InvalidCastException.
        /// </summary>
        private Texture2D texture {
            get {
                if (_texture == null || !_overwrite) {
                    if (_overwrite) {
                        _texture = CreateScreenCapture();
                    } else {
                        var texture = _getTexture.Invoke();
                        if (texture != null) {
                            _texture = (Texture2D)texture;
                        } else {
                            _texture = null;
                        }
                    }
                }

                return _texture;
            }
        }

        /// <summary>
        /// Recording needs every finish-animation condition, no active tutorial, the remote switch
        /// off, and an SDK value of 23 or more.
        /// </summary>
        private bool canRecordVideo =>
            canShowFinishAnimation
            && !TutorialManager.Activate
            && !_gameConfig.GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.disable_video_record)
            && !(GameConfig.GetSdk() < 23);

        /// <summary>
        /// The finish replay runs only in the viewer scene, for FinishColoring, with the remote
        /// switch off and green mode disabled.
        /// </summary>
        private bool canShowFinishAnimation =>
            _gameScene
            && _currentStatus == GameEnums.SharingMenuStatus.FinishColoring
            && !_gameConfig.GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.disable_finish_animation)
            && !_runtimeGameConfig.Settings.GreenMode;

        /// <summary>
        /// A video is offered for sharing only after recording has stopped and a file path has been
        /// stored.
        /// </summary>
        private bool canShareVideo =>
            !_currentVideoRecord && canRecordVideo && !string.IsNullOrEmpty(_videoFilePath);

        /// <summary>
        /// Deleting works is offered only outside the viewer scene and only when the remote flag
        /// allows it.
        /// </summary>
        private bool canDeleteImage =>
            _gameConfig.GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.can_remove_works)
            && !_gameScene;

        /// <summary>
        /// Called by Zenject after injection. _gameScene is fixed here and every later branch reads
        /// it.
        /// </summary>
        public void Initialize()
        {
            _gameScene = _sceneLoader.IsViewer;
            _signalBus.Subscribe<OnSharingZoominFinishedSignal>(OnPreviewZoomingFinish);
            _signalBus.Subscribe<OnSharingZoomoutFinishedSignal>(OnPreviewZoomoutFinish);
            _signalBus.Subscribe<OnDeleteImageSignal>(OnDeleteImage);

            // The viewer opens from ShowWinMenuSignal, which carries no texture, so the menu
            // captures the screen itself. Other scenes open with a texture provider.
            if (_gameScene)
            {
                _signalBus.Subscribe<ShowWinMenuSignal>(Open);
                _signalBus.Subscribe<ColoringReplayFinishSignal>(OnColoringReplayFinish);
            }
            else
            {
                _signalBus.Subscribe<ShowWinMenuWithImageSignal>(Open);
                // Turns a list-item selection into an open request: finished images open as
                // CompleteImage and the others as AlreadyStarted, with the item's texture
                // provider.
                _signalBus.Subscribe<OnUIImageItemSelectSignal>(s => _signalBus.Fire(new ShowWinMenuWithImageSignal(
                    s.Finished ? GameEnums.SharingMenuStatus.CompleteImage : GameEnums.SharingMenuStatus.AlreadyStarted, s.GetTexture)));
            }
        }

        private void Awake()
        {
            // Close goes through the back-button manager with _backObject, so it runs the
            // OnCloseClick action that OpenCoroutine registers rather than calling Close directly.
            _closeButton.onClick.AddListener(() =>
            {
                AudioManager.PlayOneShot(GameEnums.Sounds.ui_click);
                _backButtonManager.OnClick(_backObject);
            });
            _restartButton.onClick.AddListener(OnRestartClick);
            _deleteButton.onClick.AddListener(OnDeleteImageClick);
            _continueButton.onClick.AddListener(OnContinueClick);
            _replayButton.onClick.AddListener(OnVideoReplayClick);
            _nextButton.onClick.AddListener(OnNextImageClick);
            _nativeShareButton.ButtonAddListener(OnNativeSharingClick);
            _nativeShareButton.Active = true;
            _watermark.onClick += OnDeleteWatermarkClick;
            // Keeps the hashtag hint hidden until a share shows it.
            _hashtagCanvasGroup.alpha = 0f;
            StopCoroutine(ShowHashtagCoroutine());
            _scrollSnap.OnSelectionChangeEndEvent.AddListener(OnSelectionChangeEndEvent);
        }

        private void Start()
        {
            // Forces one layout pass of the grid content after the scene starts.
            if (_gridContent != null)
                LayoutRebuilder.MarkLayoutForRebuild(_gridContent);
        }

        private void Open(ShowWinMenuSignal signal)
        {
            Open(signal.Status);
        }

        /// <summary>
        /// Viewer-scene open. Setting _overwrite first makes the first texture access in sharing
        /// capture the screen instead of calling a provider. CheckPremium runs before SetStatus so
        /// the watermark UI matches the subscription when the buttons are laid out.
        /// </summary>
        private void Open(GameEnums.SharingMenuStatus status)
        {
            AnalyticsManager.LogSharingOpened(RuntimeGameConfig.ImageItemKey);
            _hasClose = true;
            _signalBus.Fire<OnSharingZoominSignal>();
            _overwrite = true;
            CheckPremium();
            SetStatus(status);
            _coroutineManager.StartCoroutine(OpenCoroutine());
            // Viewer images that are not finished open as AlreadyStarted.
            if (_gameScene && status == GameEnums.SharingMenuStatus.AlreadyStarted)
            {
                BlockAllSharingButtons();
            }
        }

        private void Open(ShowWinMenuWithImageSignal signal)
        {
            Open(signal.Status, signal.Texture);
        }

        /// <summary>
        /// List-scene open. Reading texture here calls the provider; a non-null result switches to
        /// provider mode through SetTexture(false). Because the provider is called again on the
        /// later check, that check reflects its current answer.
        /// </summary>
        private void Open(GameEnums.SharingMenuStatus status, System.Func<Texture> getTexture)
        {
            AnalyticsManager.LogImageOpened(RuntimeGameConfig.ImageItemKey, RuntimeGameConfig.CategoryItemKey);
            _getTexture = getTexture;
            _hasClose = true;
            _signalBus.Fire<OnSharingZoominSignal>();
            if (texture != null)
            {
                SetTexture(false);
            }
            SetStatus(status);
            _coroutineManager.StartCoroutine(OpenCoroutine());
            if (texture == null)
            {
                BlockAllSharingButtons();
            }
        }

        /// <summary>
        /// The frame waits split setup across frames. The badge comes from the image record, or is
        /// forced off when the current key is not in the image dictionary. The back action is
        /// registered before the page changes to 0.
        /// </summary>
        private IEnumerator OpenCoroutine()
        {
            _backgroundImage.enabled = true;
            _videoFilePath = string.Empty;
            yield return null;
            // The image record is checked before GetImage so the badge lookup only runs for keys
            // that exist.
            if (_runtimeGameConfig.Images.Images.ContainsKey(RuntimeGameConfig.ImageItemKey))
            {
                SetPremiumImage(_runtimeGameConfig.IsPremium(_runtimeGameConfig.Images.GetImage(RuntimeGameConfig.ImageItemKey)));
            }
            else
            {
                SetPremiumImage();
            }
            _backButtonManager.AddAction(OnCloseClick, _backObject, 1);
            yield return null;
            // Snapping to page 0 is what makes HasClose true, so Close does nothing until this
            // frame has run.
            _scrollSnap.ChangePage(0);
        }

        /// <summary>
        /// Non-subscribers see the watermark element and subscribers do not. The purchase banner
        /// and the recording setter call this again.
        /// </summary>
        private void CheckPremium()
        {
            if (!_iapManager.HasSubscription())
            {
                _watermark.Show();
            }
            else
            {
                _watermark.Hide();
            }
        }

        /// <summary>
        /// AlreadyStarted and ShareImage hide the title's parent object. Finished statuses show a
        /// random congratulation. For example, a localized value "A|B|C" splits into three words
        /// and Random.Range(0, 3) picks index 0, 1 or 2, since the integer overload excludes its
        /// upper bound. A null title text skips all of this.
        /// </summary>
        private void SetTitleText(GameEnums.SharingMenuStatus status)
        {
            if (_titleText != null)
            {
                switch (status)
                {
                    case GameEnums.SharingMenuStatus.AlreadyStarted:
                    case GameEnums.SharingMenuStatus.ShareImage:
                        SetObjectStatus(_titleText.transform.parent, false);
                        break;
                    case GameEnums.SharingMenuStatus.FinishColoring:
                    case GameEnums.SharingMenuStatus.CompleteImage:
                    case GameEnums.SharingMenuStatus.PremiumImage:
                    {
                        var congratsWords = LocalizationManager.GetValue(LocalizationKey.congratz_words).Split('|');
                        _titleText.text = congratsWords[Random.Range(0, congratsWords.Length)];
                        _titleText.color = _titleCompletedColor;
                        _titleBackground.color = _titleCompletedBackgroundColor;
                        SetObjectStatus(_titleText.transform.parent, true);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Resets the next-image target and recomputes the suggestions before setting button
        /// visibility. A status missing from the switch leaves the buttons as they were.
        /// </summary>
        private void SetStatus(GameEnums.SharingMenuStatus status)
        {
            _nextLuckImageId = string.Empty;
            _currentStatus = status;
            CheckNextImage();
            switch (status)
            {
                case GameEnums.SharingMenuStatus.AlreadyStarted:
                    SetObjectStatus(_restartButton, false);
                    SetObjectStatus(_continueButton, true);
                    // Both AlreadyStarted and CompleteImage gate the delete button through
                    // canDeleteImage, so it never appears in the viewer scene.
                    SetObjectStatus(_deleteButton, canDeleteImage);
                    break;
                case GameEnums.SharingMenuStatus.FinishColoring:
                    SetObjectStatus(_restartButton, false);
                    SetObjectStatus(_continueButton, false);
                    SetObjectStatus(_deleteButton, false);
                    break;
                case GameEnums.SharingMenuStatus.CompleteImage:
                    SetObjectStatus(_restartButton, true);
                    SetObjectStatus(_continueButton, false);
                    SetObjectStatus(_deleteButton, canDeleteImage);
                    break;
                case GameEnums.SharingMenuStatus.ShareImage:
                    SetObjectStatus(_restartButton, false);
                    SetObjectStatus(_continueButton, false);
                    SetObjectStatus(_deleteButton, false);
                    break;
                case GameEnums.SharingMenuStatus.PremiumImage:
                    SetObjectStatus(_restartButton, true);
                    SetObjectStatus(_continueButton, false);
                    SetObjectStatus(_deleteButton, false);
                    break;
            }
            SetTitleText(status);
            // The button set changed, so the grid is rebuilt to close gaps left by hidden buttons.
            LayoutRebuilder.MarkLayoutForRebuild(_gridRect);
        }

        private static void SetObjectStatus(Component component, bool status)
        {
            component.gameObject.SetActive(status);
        }

        /// <summary>
        /// When a swipe ends back on a page after the zoom-in has completed, the replay or
        /// recording starts again under the finish-animation rules.
        /// </summary>
        private void OnSelectionChangeEndEvent(int page)
        {
            if (canShowFinishAnimation && _zoominComplete)
            {
                OnVideoShareRecord();
            }
        }

        private void ActivateAllSharingButtons()
        {
        }

        private void BlockAllSharingButtons()
        {
        }

        /// <summary>
        /// Does nothing unless the scroll view is on page 0. An owned capture is destroyed right
        /// away. OnClose runs only after any recording has stopped, through CancelVideoRecord's
        /// callback.
        /// </summary>
        public void Close(bool removeAction = false)
        {
            if (HasClose)
            {
                if (_texture != null && _overwrite)
                {
                    Destroy(_texture);
                }
                CancelVideoRecord(() => OnClose(removeAction));
            }
        }

        /// <summary>
        /// Resets the per-open state. Page 1 makes HasClose false, and the zoom-out signal clears
        /// _zoominComplete through OnPreviewZoomoutFinish. Clearing _nextImages lets the next open
        /// pick fresh suggestions.
        /// </summary>
        private void OnClose(bool removeAction)
        {
            _addedWatermark = false;
            _hasClose = false;
            for (var i = 0; i < _canvasTweeners.Length; i++)
            {
                _canvasTweeners[i].Stop(true);
            }
            _scrollSnap.ChangePage(1);
            _backgroundImage.enabled = false;

            _signalBus.Fire<OnSharingZoomoutSignal>();

            _watermark.Clear();

            // Removes the back action only when the caller asks. Paths from the back button itself
            // leave it for the manager to handle.
            if (removeAction)
                _backButtonManager.RemoveAction(_backObject);

            _hashtagCanvasGroup.alpha = 0f;
            // Stops a hashtag fade that is still running so it cannot raise the alpha after it has
            // been reset to 0.
            if (_hashtagCoroutine != null)
                _coroutineManager.StopCoroutine(_hashtagCoroutine);
            System.Array.Clear(_nextImages, 0, _nextImages.Length);
        }

        /// <summary>
        /// Subscribers never see the premium badge. The tweeners are only re-initialized when the
        /// badge actually toggles, which avoids restarting them on every open.
        /// </summary>
        private void SetPremiumImage(bool premium = false)
        {
            if (_iapManager.HasSubscription())
            {
                premium = false;
            }
            if (_premiumImage != null && premium != _premiumImage.activeSelf)
            {
                _premiumImage.SetActive(premium);
                foreach (var tween in _premiumColorTweeners)
                {
                    tween.InitializeValues(false);
                    tween.OnTween(premium ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Ignored once the menu is closed. Otherwise it plays the panel tweens and, in the viewer,
        /// handles rate-us and the finish replay before marking the zoom-in complete.
        /// </summary>
        private void OnPreviewZoomingFinish()
        {
            if (_hasClose)
            {
                foreach (var canvasTween in _canvasTweeners)
                {
                    canvasTween.Play(true, _coroutineManager);
                }

                if (_gameScene)
                {
                    if (InternetManager.CheckInternetConnection()
                        && !UserPrefsManager.GetBoolean(GameEnums.UserPrefsKeys.rate_us_opened))
                    {
                        // The remote value must be two dash-separated integers, and int.Parse
                        // throws otherwise. For example, with "3-5" and a stored count of 0, the
                        // threshold becomes 3. Once 3 images are completed the dialog fires and 3
                        // + 5 = 8 is stored as the next threshold.
                        var remoteConfigArray = _gameConfig.GetRemoteConfigValue<string>(GameEnums.RemoteConfigs.show_rate_us, null)
                            .Split('-').Select(int.Parse).ToArray();
                        var workedImagesValue = UserPrefsManager.GetInt(GameEnums.UserPrefsKeys.rate_us_worked_images);
                        var firstTime = false;
                        if (workedImagesValue == 0)
                        {
                            workedImagesValue = remoteConfigArray[0];
                            firstTime = true;
                        }
                        if (_runtimeGameConfig.CompletedImages.Count >= workedImagesValue)
                        {
                            // A first value of 0 lets the dialog fire even while the tutorial is
                            // active. Otherwise the tutorial suppresses it.
                            if (remoteConfigArray[0] == 0 || !TutorialManager.Activate)
                            {
                                _signalBus.Fire(new ShowRateUsDialogSignal(
                                    _gameConfig.GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.show_native_review), firstTime));
                                UserPrefsManager.SetInt(GameEnums.UserPrefsKeys.rate_us_worked_images,
                                    _runtimeGameConfig.CompletedImages.Count + remoteConfigArray[1], true);
                            }
                        }
                    }
                    // Starts the finish replay, and a recording when allowed, as soon as a
                    // finished coloring has zoomed in.
                    if (_currentStatus == GameEnums.SharingMenuStatus.FinishColoring && canShowFinishAnimation)
                    {
                        OnVideoShareRecord();
                    }
                }

                _zoominComplete = true;
            }
        }

        private void OnPreviewZoomoutFinish()
        {
            _zoominComplete = false;
        }

        /// <summary>
        /// Resets the camera zoom to 1 for the capture and then restores the pinch zoom
        /// coefficient, so the screenshot is not affected by the user's current zoom. Apply uploads
        /// the pixels before the texture is used, and SetTexture() marks the result as owned.
        /// </summary>
        private Texture2D CreateScreenCapture()
        {
            _signalBus.Fire(new CameraZoomSignal(1f, true));
            var result = _screenCaptureManager.OnScreenCaptureFromCamera(_gameConfig.UserScreenshotsResolution,
                TextureFormat.RGB24, _screenshotCamera.Camera);
            _signalBus.Fire(new CameraZoomSignal(_pinchZoom.ZoomCoef, true));
            result.Apply();
            SetTexture();
            return result;
        }

        /// <summary>
        /// Encodes the watermarked texture. For a provided texture, the watermark is removed again
        /// after encoding and _addedWatermark is cleared when that succeeds, so the next share
        /// starts from an unmarked texture. Returns null when there is no texture.
        /// </summary>
        private byte[] GetJpgBytes()
        {
            var texture = GetPngTexture();
            if (texture != null)
            {
                var jpgBytes = texture.EncodeToJPG();
                if (!_overwrite)
                {
                    if (_watermark.DeleteWatermark(_texture)) {
                        _addedWatermark = false;
                    }
                }
                return jpgBytes;
            }
            return null;
        }

        /// <summary>
        /// Reading this.texture fills _texture. Provided textures are watermarked on each call,
        /// owned captures only once, and both only for non-subscribers when a watermark asset is
        /// configured. If an owned capture was watermarked and the user has since subscribed, the
        /// watermark is removed.
        /// </summary>
        private Texture2D GetPngTexture()
        {
            if (this.texture != null)
            {
                if (!_overwrite || !_addedWatermark)
                {
                    if (_gameConfig.Watermark != null && !_iapManager.HasSubscription())
                    {
                        _addedWatermark = _watermark.AddWatermark(_texture, _gameConfig.Watermark);
                    }
                }
                else if (_addedWatermark && _overwrite && _iapManager.HasSubscription())
                {
                    if (_watermark.DeleteWatermark(_texture))
                    {
                        _addedWatermark = false;
                    }
                }
            }
            return _texture;
        }

        /// <summary>
        /// Only refreshes the watermark UI and records whether the current texture is owned. The
        /// texture itself is managed by the texture property.
        /// </summary>
        private void SetTexture(bool overwrite = true)
        {
            CheckPremium();

            _overwrite = overwrite;
        }

        /// <summary>
        /// Tapping the watermark offers the purchase that removes it.
        /// </summary>
        private void OnDeleteWatermarkClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.ui_click);
            ShowPaidBanner();
        }

        /// <summary>
        /// Premium images are skipped during the tutorial, and skipBonus is always true, so only
        /// unlocked images qualify. If both suggestion lookups fail, the text switches to
        /// all-finished and both items are hidden. If only one fails, the other image fills both
        /// slots.
        /// </summary>
        private bool CheckNextImage()
        {
            var skipPremium = false;
            var skipBonus = true;
            if (TutorialManager.Activate)
            {
                skipPremium = true;
            }
            // The Next button follows the ordered category walk in GetNextImage, while the two
            // preview items come from the separate random selection below.
            var nextImageId = GetNextImage(RuntimeGameConfig.ImageItemKey, skipPremium, skipBonus);
            _nextLuckImageId = nextImageId;
            if (_nextImages[0] == null && _nextImages[1] == null)
            {
                _nextImages[0] = GetRightNextImage(RuntimeGameConfig.ImageItemKey, false, null, skipPremium, skipBonus);
                _nextImages[1] = GetRightNextImage(RuntimeGameConfig.ImageItemKey, true, _nextImages[0], skipPremium, skipBonus);
                if (_nextImages[0] == null && _nextImages[1] == null)
                {
                    _nextImagesText.text = LocalizationManager.GetValue(LocalizationKey.all_pictures_finished);
                    _leftNextItem.gameObject.SetActive(false);
                    _rightNextItem.gameObject.SetActive(false);
                }
                else
                {
                    if (_nextImages[0] == null)
                    {
                        _nextImages[0] = _nextImages[1];
                    }
                    if (_nextImages[1] == null)
                    {
                        _nextImages[1] = _nextImages[0];
                    }
                    _nextImagesText.text = LocalizationManager.GetValue(LocalizationKey.next_picture_text);
                    _leftNextItem.SetItem(GameEnums.ImageListMode.Popular, new KeyValuePair<string, ImageModel>(_nextImages[0].Key, _nextImages[0]));
                    _rightNextItem.SetItem(GameEnums.ImageListMode.Popular, new KeyValuePair<string, ImageModel>(_nextImages[1].Key, _nextImages[1]));
                }
            }
            return !string.IsNullOrEmpty(nextImageId);
        }

        /// <summary>
        /// Returns a suggestion that is not worked on and is neither the current image nor
        /// leftImage. Daily images are tried first when the current image is daily; they never
        /// include premium ones and are taken in dictionary order. Regular images then go through
        /// three random passes that are less and less strict: difficulty matching hardPriority,
        /// then any difficulty, then with the premium rule dropped. Returns null when every pass is
        /// empty.
        /// </summary>
        private ImageModel GetRightNextImage(string imageKey, bool hardPriority, ImageModel leftImage, bool skipPremium, bool skipBonus)
        {
            var currentImage = _runtimeGameConfig.Images.GetImage(imageKey);
            if (currentImage.Daily)
            {
                var dailyImage = _runtimeGameConfig.DailyImages.Values.Where(im => 
                    im.Hard == hardPriority && !_runtimeGameConfig.IsImageWorkedOn(im.Key) && !_runtimeGameConfig.IsPremium(im) && im != leftImage && im != currentImage
                    ).FirstOrDefault();
                if (dailyImage != null)
                {
                    return dailyImage;
                }

                dailyImage = _runtimeGameConfig.DailyImages.Values.Where(im =>
                    !_runtimeGameConfig.IsImageWorkedOn(im.Key) && !_runtimeGameConfig.IsPremium(im) && im != leftImage && im != currentImage
                    ).FirstOrDefault();

                if (dailyImage != null)
                {
                    return dailyImage;
                }
            }

            var images = _runtimeGameConfig.Images.Images.Values.Where(im =>
                im.Hard == hardPriority && !_runtimeGameConfig.IsImageWorkedOn(im.Key) && im != leftImage && im != currentImage
                && (!skipBonus || _runtimeGameConfig.IsUnlockedImage(im.Key))
                && (!_runtimeGameConfig.IsPremium(im) || !(skipPremium || leftImage != null && _runtimeGameConfig.IsPremium(leftImage)) || _iapManager.HasSubscription())
                ).ToList();
            if (images.Count > 0)
            {
                return images[Random.Range(0, images.Count)];
            }

            images = _runtimeGameConfig.Images.Images.Values.Where(im =>
                !_runtimeGameConfig.IsImageWorkedOn(im.Key) && im != leftImage && im != currentImage
                && (!skipBonus || _runtimeGameConfig.IsUnlockedImage(im.Key))
                && (!_runtimeGameConfig.IsPremium(im) || !(skipPremium || leftImage != null && _runtimeGameConfig.IsPremium(leftImage)) || _iapManager.HasSubscription())
                ).ToList();
            if (images.Count > 0)
            {
                return images[Random.Range(0, images.Count)];
            }
            images = _runtimeGameConfig.Images.Images.Values.Where(im =>
                !_runtimeGameConfig.IsImageWorkedOn(im.Key) && im != leftImage
                && (!skipBonus || _runtimeGameConfig.IsUnlockedImage(im.Key)) && im != currentImage
                ).ToList();
            if (images.Count > 0)
            {
                return images[Random.Range(0, images.Count)];
            }
            return null;
        }

        /// <summary>
        /// Walks the categories to find the next image. It starts at the category containing
        /// imageKey, or at the first usable category with its first item. Images are ordered by
        /// UpdateDate, newest first. Returns an empty string when nothing qualifies.
        /// </summary>
        private string GetNextImage(string imageKey, bool skipPremium, bool skipBonus)
        {

            List<string> order = null;
            Dictionary<string, CategoryModel> categories = null;
            var categoryKey = string.Empty;
            var startCategory = _runtimeGameConfig.Categories.Categories
                .FirstOrDefault(c => c.Value.Items != null && c.Value.Items.Count > 0 && c.Value.Items.Contains(imageKey)
                                     && c.Value.Items.Any(i => _runtimeGameConfig.Images.Images.ContainsKey(i))
                                     && (_runtimeGameConfig.ProgressImagesGlobal.Images == null ||
                                         c.Value.Items.Any(i => !_runtimeGameConfig.IsImageWorkedOn(i))));
            // A usable category has items, at least one known image, and, when progress data
            // exists, at least one image not worked on.
            if (startCategory.Value != null)
            {
                categories = _runtimeGameConfig.Categories.Categories;
            }
            else
            {
                startCategory = _runtimeGameConfig.Categories.Categories
                    .FirstOrDefault(c => c.Value.Items != null && c.Value.Items.Count > 0
                                         && c.Value.Items.Any(i => _runtimeGameConfig.Images.Images.ContainsKey(i))
                                         && (_runtimeGameConfig.ProgressImagesGlobal.Images == null ||
                                             c.Value.Items.Any(i => !_runtimeGameConfig.IsImageWorkedOn(i))));
                if (startCategory.Value != null)
                {
                    categories = _runtimeGameConfig.Categories.Categories;
                    imageKey = startCategory.Value.Items.FirstOrDefault();
                }
            }

            if (startCategory.Value != null && startCategory.Value.Items != null)
            {
                // Items without an image record are dropped here because the sort key needs
                // GetImage to return a model.
                order = startCategory.Value.Items.Where(i => _runtimeGameConfig.Images.GetImage(i) != null)
                    .OrderByDescending(i => _runtimeGameConfig.Images.GetImage(i).UpdateDate).ToList();
                categoryKey = startCategory.Key;
            }

            // categories refers to the runtime config's own dictionary, so the pruning below
            // removes empty categories and unknown images from the shared data, not from a copy.
            if (order != null && categories != null)
            {
                foreach (var item in categories.Where(i=>i.Value.Items == null||i.Value.Items.Count==0).ToArray())
                {
                    categories.Remove(item.Key);
                }
                // Removing unknown images first lets later orderings call GetImage(i).UpdateDate
                // without a null model.
                foreach (var category in categories)
                {
                    foreach (var catItem in category.Value.Items.ToArray()) {
                        if (_runtimeGameConfig.Images.GetImage(catItem) == null) { 
                            category.Value.Items.Remove(catItem);
                        }
                    }
                }
                foreach (var item in categories.Where(i => i.Value.Items == null || i.Value.Items.Count == 0).ToArray())
                {
                    categories.Remove(item.Key);
                }
                // Position of the start category in the pruned dictionary's order. Anything
                // negative ends the search with an empty string.
                var curCategory = AdvancedMethods.IndexOf(categories, categoryKey);
                if (curCategory >= 0)
                {
                    // startCat and startIm record whether the walk began at the first category and
                    // first image. They tell the loop when it has wrapped fully and must stop.
                    var startCat = curCategory == 0;
                    var index = order.IndexOf(imageKey);
                    var startIm = index == 0;
                    do
                    {
                        // Without progress data the scan is skipped and the entry at the starting
                        // index is returned.
                        if (_runtimeGameConfig.ProgressImagesGlobal.Images != null)
                        {
                            while (true)
                            {
                                index++;
                                // Past the end of a category: if the walk has already covered its
                                // start, it moves on to the next category. After the last category
                                // it wraps to the first one once, and a second wrap returns empty.
                                // Otherwise it wraps within the same category to index 0. With
                                // order [A, B, C] starting at B, it checks C, then A, then moves
                                // on.
                                if (index >= order.Count)
                                {
                                    if (startIm)
                                    {
                                        curCategory++;
                                        if (curCategory >= categories.Count)
                                        {
                                            if (startCat)
                                            {
                                                return string.Empty;
                                            }
                                            curCategory = 0;
                                            startCat = true;
                                            index = 0;
                                            var elementAt = categories.ElementAt(curCategory);
                                            if (elementAt.Value != null)
                                            {
                                                order = elementAt.Value.Items.OrderByDescending(i => _runtimeGameConfig.Images.GetImage(i).UpdateDate)
                                                    .ToList();
                                            }
                                            else
                                            {
                                                return string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            index = 0;
                                            var elementAt = categories.ElementAt(curCategory);
                                            if (elementAt.Value != null)
                                            {
                                                order = elementAt.Value.Items.OrderByDescending(i => _runtimeGameConfig.Images.GetImage(i).UpdateDate)
                                                    .ToList();
                                            }
                                            else
                                            {
                                                return string.Empty;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        index = 0;
                                        startIm = true;
                                    }
                                }

                                var opennedImageId = order[index];
                                ImageModel model = null;
                                if (index < order.Count)
                                {
                                    model = _runtimeGameConfig.Images.GetImage(opennedImageId);
                                }

                                // A candidate must exist, not be worked on, and pass the premium
                                // and unlocked filters.
                                if (index < order.Count && !string.IsNullOrEmpty(opennedImageId) && model != null
                                                     && !_runtimeGameConfig.IsImageWorkedOn(opennedImageId)
                                                     && (!skipPremium || !_runtimeGameConfig.IsPremium(model))
                                                     && (!skipBonus || _runtimeGameConfig.IsUnlockedImage(opennedImageId)))
                                {
                                    break;
                                }
                            }
                        }
                    } while (index >= order.Count);
                    return order[index];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Handles back and close by status. Finished statuses leave through the gallery or the
        /// tutorial exit when a tutorial manager is present, AlreadyStarted continues coloring, and
        /// every other path closes the menu.
        /// </summary>
        private void OnCloseClick()
        {
            switch (_currentStatus)
            {
                case GameEnums.SharingMenuStatus.FinishColoring:
                case GameEnums.SharingMenuStatus.PremiumImage:
                    if (_tutorialManager != null)
                    {
                        if (!TutorialManager.Activate)
                        {
                            OnGoToGalleryClick();
                        }
                        else
                        {
                            OnCloseTutorialClick();
                        }
                    }
                    else
                    {
                        // Clearing _hasClose makes a late zoom-in-finished signal do nothing.
                        // Close itself checks the scroll page instead.
                        _hasClose = false;
                        Close();
                    }
                    break;
                case GameEnums.SharingMenuStatus.CompleteImage:
                    _hasClose = false;
                    Close();
                    break;
                case GameEnums.SharingMenuStatus.ShareImage:
                    Close();
                    break;
                case GameEnums.SharingMenuStatus.AlreadyStarted:
                    if (_tutorialManager != null)
                    {
                        OnContinueClick();
                    }
                    else
                    {
                        _hasClose = false;
                        Close();
                    }
                    break;
            }
        }

        /// <summary>
        /// Only requests the confirmation window. The menu closes when OnDeleteImageSignal comes
        /// back.
        /// </summary>
        private void OnDeleteImageClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.ui_click);
            _signalBus.Fire(new ShowDeleteImageWindowSignal(RuntimeGameConfig.ImageItemKey));
        }

        private void OnDeleteImage(OnDeleteImageSignal signal)
        {
            Close();
        }

        /// <summary>
        /// The continue signal fires only for AlreadyStarted. Closing here also removes the back
        /// action, but only when a tutorial manager is present.
        /// </summary>
        private void OnContinueClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.ui_click);
            if (_currentStatus == GameEnums.SharingMenuStatus.AlreadyStarted)
            {
                _signalBus.Fire(new ContinueColoringImageSignal(true));
            }
            if (_tutorialManager != null)
            {
                Close(true);
            }
        }

        /// <summary>
        /// Non-subscribers restarting a premium image must pass a banner first. _blockImage blocks
        /// input until the banner reports back. The special paid banner is used when configured and
        /// no rewarded ad is available; otherwise the premium banner is used. Restarting fires
        /// ContinueColoringImageSignal with false, while Continue fires it with true.
        /// </summary>
        private void OnRestartClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.ui_click);
            if (!_iapManager.HasSubscription() && _runtimeGameConfig.IsPremium(_runtimeGameConfig.Images.GetImage(RuntimeGameConfig.ImageItemKey)))
            {
                _blockImage.enabled = true;
                if (_gameConfig.ShowSpecialBanner && !_adsManager.CanRewardAd())
                {
                    _paidBanner.OpenBanner(result =>
                    {
                        if (result)
                        {
                            _signalBus.Fire(new ContinueColoringImageSignal(false));
                            if (_tutorialManager != null)
                            {
                                Close(true);
                            }
                            AnalyticsManager.LogRestart(RuntimeGameConfig.ImageItemKey);
                        }
                        _blockImage.enabled = false;
                    }, GameEnums.BannerPlacements.restart_image);
                }
                else
                {
                    _premiumImageBanner.OpenBanner(RuntimeGameConfig.ImageItemKey, _runtimeGameConfig.Images.GetImage(RuntimeGameConfig.ImageItemKey), false, () =>
                    {
                        _signalBus.Fire(new ContinueColoringImageSignal(false));
                        if (_tutorialManager != null)
                        {
                            Close(true);
                        }
                        _blockImage.enabled = false;
                        AnalyticsManager.LogRestart(RuntimeGameConfig.ImageItemKey);
                    }, () =>
                    {
                        _blockImage.enabled = false;
                    });
                }
            }
            else
            {
                _hasClose = false;
                _signalBus.Fire(new ContinueColoringImageSignal(false));
                if (_tutorialManager != null)
                {
                    Close(true);
                }
                AnalyticsManager.LogRestart(RuntimeGameConfig.ImageItemKey);
            }
        }

        /// <summary>
        /// Hides close while the purchase banner is open. Afterwards it re-checks the subscription
        /// so a purchase hides the watermark at once. The null checks rely on Unity's overloaded
        /// equality, which also treats a destroyed object as null.
        /// </summary>
        private void ShowPaidBanner()
        {
            _blockImage.enabled = true;
            _closeButton.gameObject.SetActive(false);
            _paidBanner.OpenBanner(result =>
            {
                CheckPremium();
                if (_blockImage != null)
                {
                    _blockImage.enabled = false;
                }
                if (_closeButton != null)
                {
                    _closeButton.gameObject.SetActive(true);
                }
            }, GameEnums.BannerPlacements.watermark);
        }

        /// <summary>
        /// Any running recording is stopped before moving on, so the recorder is idle when the next
        /// scene loads.
        /// </summary>
        private void OnNextImageClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.ui_click);
            CancelVideoRecord(() => CheckPremiumAndLoadNextImage(_nextLuckImageId));
        }

        /// <summary>
        /// A premium image for a non-subscriber, or a just-finished tutorial when the config asks
        /// for it, goes through a banner first. Those paths pass skipAds true, so no extra ad
        /// follows. The tutorial banner proceeds whatever its result.
        /// </summary>
        private void CheckPremiumAndLoadNextImage(string nextImageId)
        {
            var nextImage = _runtimeGameConfig.Images.GetImage(nextImageId);
            if (_runtimeGameConfig.IsPremium(nextImage) && !_iapManager.HasSubscription())
            {
                if (_gameConfig.ShowSpecialBanner && !_adsManager.CanRewardAd())
                {
                    _paidBanner.OpenSpecialBanner(result =>
                    {
                        if (result)
                        {
                            SaveAndLoadNextImage(nextImageId, true);
                        }
                    }, GameEnums.BannerPlacements.premium_image);
                }
                else
                {
                    _premiumImageBanner.OpenBanner(nextImageId, nextImage, false, () =>
                    {
                        SaveAndLoadNextImage(nextImageId, true);
                    });
                }
            }
            else if (TutorialManager.Activate && _gameConfig.ShowBannerAfterTutor && !_iapManager.HasSubscription())
            {
                _paidBanner.OpenBanner(result =>
                {
                    SaveAndLoadNextImage(nextImageId, true);
                }, GameEnums.BannerPlacements.next_image);
            }
            else
            {
                SaveAndLoadNextImage(nextImageId, false);
            }
        }

        /// <summary>
        /// In the viewer the current progress is saved first, and the next image loads from the
        /// save callback.
        /// </summary>
        private void SaveAndLoadNextImage(string imageId, bool skipAds)
        {
            if (_gameScene)
            {
                _signalBus.Fire(new SaveDataSignal(() =>
                {
                    LoadNextImage(imageId, skipAds);
                }, true));
            }
            else
            {
                LoadNextImage(imageId, skipAds);
            }
        }

        /// <summary>
        /// Loads only images listed in some category, and returns silently otherwise. LoadViewer's
        /// second argument is true only for non-subscribers who were not already shown a banner and
        /// have more than two images in progress.
        /// </summary>
        private void LoadNextImage(string imageId, bool skipAds)
        {
            string category;
            GameEnums.ImageListMode mode;
            var categoryEntity = _runtimeGameConfig.Categories.Categories.FirstOrDefault(i => i.Value.Items.Contains(imageId));
            if (categoryEntity.Value != null)
            {
                category = categoryEntity.Key;
                mode = GameEnums.ImageListMode.Categories;
            }
            else
            {
                return;
            }
            RuntimeGameConfig.CategoryItemKey = category;
            RuntimeGameConfig.ViewMode = mode;
            AnalyticsManager.LogNextImageOpened(imageId, "lucky");
            _sceneLoader.LoadViewer(imageId, !skipAds && !_iapManager.HasSubscription() && _runtimeGameConfig.ProgressImagesGlobal.Images != null && _runtimeGameConfig.ProgressImagesGlobal.Images.Count > 2, "next");
        }

        /// <summary>
        /// With no images, or only one, the tutorial exit reloads the main scene when online and
        /// shows an error popup when offline. Otherwise it goes to the gallery.
        /// </summary>
        private void OnCloseTutorialClick()
        {
            if (_runtimeGameConfig.Images.Images == null || _runtimeGameConfig.Images.Images.Count == 1)
            {
                if (InternetManager.CheckInternetConnection())
                {
                    _sceneLoader.LoadScene(GameEnums.Scenes.Main);
                }
                else
                {
                    _nativePopupManager.ShowPopup(LocalizationKey.error_message_title, LocalizationKey.error_message_cantload, LocalizationKey.ok);
                }
            }
            else
            {
                OnGoToGalleryClick();
            }
        }

        /// <summary>
        /// In the viewer, recording is cancelled before saving and leaving. Elsewhere the menu just
        /// closes and removes its back action.
        /// </summary>
        private void OnGoToGalleryClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.ui_click);
            if (_gameScene)
            {
                CancelVideoRecord(OnGoToGallery);
            }
            else
            {
                Close(true);
            }
        }

        /// <summary>
        /// EndViewerSignal fires only after the save has completed.
        /// </summary>
        private void OnGoToGallery()
        {
            _signalBus.Fire(new SaveDataSignal(() =>
            {
                _signalBus.Fire<EndViewerSignal>();
            }, true));
        }

        /// <summary>
        /// A denied permission, or a request that is not granted, reports false without running
        /// callback. Otherwise callback receives a continuation that reports true when invoked.
        /// </summary>
        private static void CheckWritePermission([NotNull] System.Action<System.Action> callback, [NotNull] System.Action<bool> finishCallback)
        {
            var permission = NativeGallery.CheckPermission();

            if (permission == NativeGallery.Permission.Denied)
            {
                DebugManager.Log(NativeGallery.Permission.Denied);
                finishCallback(false);
                return;
            }

            if (permission == NativeGallery.Permission.ShouldAsk)
            {
                var permissionResult = NativeGallery.RequestPermission();
                if (permissionResult != NativeGallery.Permission.Granted)
                {
                    DebugManager.Log(NativeGallery.Permission.Denied);
                    finishCallback(false);
                    return;
                }
            }

            callback(() =>
            {
                finishCallback(true);
            });
        }

        private void ShowHashTagCopyPage()
        {
            _coroutineManager.StartCoroutine(ShowHashTagCopyPageCoroutine());
        }

        private IEnumerator ShowHashTagCopyPageCoroutine()
        {
            yield return null;
        }

        /// <summary>
        /// The file is named after the current image key plus ".jpg". The callback receives the
        /// saved path.
        /// </summary>
        private void SaveImage(ref byte[] bytes, System.Action<string> callback = null)
        {
            _fileManager.SaveScreenshot(RuntimeGameConfig.ImageItemKey + ".jpg", ref bytes, callback);
        }

        /// <summary>
        /// Every change re-runs CheckPremium, so the watermark UI is refreshed when recording
        /// starts and stops.
        /// </summary>
        private bool currentVideoRecord {
            get => _currentVideoRecord;
            set {
                _currentVideoRecord = value;
                CheckPremium();
            }
        }

        /// <summary>
        /// Replays only when no recording or replay is running and the finish-animation rules hold.
        /// </summary>
        private void OnVideoReplayClick()
        {
            if (!currentVideoRecord && canShowFinishAnimation && !_currentShowingFinishAnimation)
            {
                AudioManager.PlayOneShot(GameEnums.Sounds.ui_click);
                PlayReplay();
            }
        }

        /// <summary>
        /// Stores whether StartRecording accepted the request. A true result from its callback
        /// plays the replay being recorded, and false is handled as if the replay had finished.
        /// When recording is not allowed, a plain replay is attempted instead.
        /// </summary>
        private void OnVideoShareRecord()
        {
            if (canRecordVideo)
            {
                if (!currentVideoRecord)
                {
                    currentVideoRecord = _videoRecorder.StartRecording(_gameConfig.UserScreenshotsResolution
                        , !_iapManager.HasSubscription(), result =>
                        {
                            if (result)
                            {
                                _signalBus.Fire<ColoringReplayPlaySignal>();
                            }
                            else
                            {
                                OnColoringReplayFinish();
                            }
                        });
                }
            }
            else
            {
                PlayReplay();
            }
        }

        /// <summary>
        /// Marks a replay as running before firing the play signal. OnColoringReplayFinish clears
        /// the mark.
        /// </summary>
        private void PlayReplay()
        {
            if (!currentVideoRecord && canShowFinishAnimation && !_currentShowingFinishAnimation)
            {
                _currentShowingFinishAnimation = true;
                _signalBus.Fire<ColoringReplayPlaySignal>();
            }
        }

        /// <summary>
        /// The callback always runs: immediately when nothing is recording, otherwise after
        /// StopRecording reports back. The stopped file is discarded on this path.
        /// </summary>
        public void CancelVideoRecord(System.Action callback)
        {
            if (currentVideoRecord)
            {
                _signalBus.Fire<ColoringReplayStopSignal>();
                _videoRecorder.StopRecording(_ =>
                {
                    currentVideoRecord = false;
                    callback();
                });
            }
            else
            {
                callback();
            }
        }

        /// <summary>
        /// Ends the replay state. If a recording was running, it is stopped and its path is kept,
        /// which makes canShareVideo true.
        /// </summary>
        private void OnColoringReplayFinish()
        {
            _currentShowingFinishAnimation = false;

            if (currentVideoRecord)
            {
                _videoRecorder.StopRecording(path =>
                {
                    currentVideoRecord = false;
                    _videoFilePath = path;
                    ActivateAllSharingButtons();
                });
            }
        }

        /// <summary>
        /// Ignored while the share button is inactive. Each path ends by stopping the loading
        /// spinner, including a dismissed action sheet. The photo-or-video choice is shown only
        /// when a recorded video can be shared.
        /// </summary>
        private void OnNativeSharingClick()
        {
            if (_nativeShareButton.Active)
            {
                AudioManager.PlayOneShot(GameEnums.Sounds.ui_click);
                _hashtagCoroutine = _coroutineManager.StartCoroutine(ShowHashtagCoroutine());
                _nativeShareButton.PlayLoading();
                if (canShareVideo)
                {
                    ActionSheetTool.ShowSharePhotoVideoActionSheet(choice =>
                    {
                        switch (choice)
                        {
                            case ActionSheetResult.Photo:
                                OnNativeSharingImage(() =>
                                {
                                    _nativeShareButton.StopLoading();
                                });
                                break;
                            case ActionSheetResult.Video:
                                OnNativeSharingVideo(() =>
                                {
                                    _nativeShareButton.StopLoading();
                                });
                                break;
                            default:
                                _nativeShareButton.StopLoading();
                                break;
                        }
                    });
                }
                else
                {
                    OnNativeSharingImage(() =>
                    {
                        _nativeShareButton.StopLoading();
                    });
                }
            }
        }

        /// <summary>
        /// Fades the hashtag hint in over 0.2 seconds, holds it for 1 second, then fades it out
        /// over 0.2 seconds. At about 60 frames per second each fade takes around 12 frames. The
        /// final assignments set the exact end alpha after the last frame overshoots.
        /// </summary>
        private IEnumerator ShowHashtagCoroutine()
        {
            var timer = 0f;
            var time = 0.2f;

            while (timer < time)
            {
                yield return null;
                timer += Time.deltaTime;
                _hashtagCanvasGroup.alpha = timer / time;
            }

            _hashtagCanvasGroup.alpha = 1f;

            yield return new WaitForSeconds(1f);
            timer = time;

            while (timer > 0f)
            {
                yield return null;
                timer -= Time.deltaTime;
                _hashtagCanvasGroup.alpha = timer / time;
            }

            _hashtagCanvasGroup.alpha = 0f;
        }

        /// <summary>
        /// Remote config values are substituted into the localized share text. The hashtag URL is
        /// copied to the clipboard before the share sheet opens. A failure while encoding or saving
        /// is logged and the callback still runs, so the spinner stops.
        /// </summary>
        private void OnNativeSharingImage(System.Action callback)
        {
            var sharingWords = LocalizationManager.GetValue(LocalizationKey.sharing_text_new);
            sharingWords = ILocalizationWrapper.ReplaceRemoteConfigValues(sharingWords);
            try
            {
                var jpgBytes = GetJpgBytes();
                SaveImage(ref jpgBytes, fullPath =>
                {
                    UniClipboard.SetText(_gameConfig.GetRemoteConfigValue(GameEnums.RemoteConfigs.hashtag_url, ""));
                    NativeShare.Share(sharingWords, fullPath, null, LocalizationManager.GetValue(LocalizationKey.sharing_subject), "image/jpeg", true, "Select sharing app");
                    callback();
                    AnalyticsManager.LogSharing(RuntimeGameConfig.ImageItemKey, "imageNative");
                });
            }
            catch (System.Exception e)
            {
                DebugManager.LogException(e);
                callback();
            }
        }

        /// <summary>
        /// Shares the stored recording path as an MP4 file. A thrown exception is logged.
        /// </summary>
        private void OnNativeSharingVideo(System.Action callback)
        {
            var sharingWords = LocalizationManager.GetValue(LocalizationKey.sharing_text_new);
            sharingWords = ILocalizationWrapper.ReplaceRemoteConfigValues(sharingWords);
            try
            {
                NativeShare.Share(sharingWords, _videoFilePath, null, LocalizationManager.GetValue(LocalizationKey.sharing_subject), "video/mp4", true, "Select sharing app");
                AdvancedMethods.SafeInvoke(callback);
                AnalyticsManager.LogSharing(RuntimeGameConfig.ImageItemKey, "videoNative");
            }
            catch (System.Exception e)
            {
                DebugManager.LogException(e);
            }
        }

        /// <summary>
        /// Offers to open the app settings. The negative button only dismisses the popup.
        /// </summary>
        private void OpenSettingsDialog()
        {
            _nativePopupManager.ShowPopup(LocalizationKey.no_permission, LocalizationKey.sharing_message, dict: new Dictionary<LocalizationKey, System.Action>
            {
                { LocalizationKey.ok, OpenSettings },
                { LocalizationKey.no_button, () => {} }
            });
        }

        /// <summary>
        /// Calls a static Java method through Unity's Android bridge. The using block disposes the
        /// Java class reference.
        /// </summary>
        private void OpenSettings()
        {
            using (var applicationSettingsClass = new AndroidJavaClass("com.europosit.settings.settings"))
            {
                applicationSettingsClass.CallStatic("OpenAppSettings");
            }
        }

        private void OnDestroy()
        {
            // Only owned screen captures are destroyed. Provided textures belong to their source.
            if (_texture != null && _overwrite)
            {
                Destroy(_texture);
            }
        }
    }
}
