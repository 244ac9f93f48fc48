/*
 * Shows one image model as a tile in a scroll list: it loads a preview screenshot, sets badges,
 * logs an impression once the tile stays fully visible, and turns a tap into zoom, coloring or a
 * premium banner. SetItem subscribes to signals and sets badges. LoadImage picks a screenshot
 * source, whose load callbacks feed bytes and textures back through LoadImage(id, data, user) and
 * SetImage. The first instance to Awake is stored statically, and its injected services and
 * preview quality are shared by every instance. A tap runs SelectImage, whose coroutine may
 * request a HIGHT preview before opening the started image or the coloring path; the select signal
 * makes the other items zoom out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public class UIImageItem : UIImageLoadingItem<ImageModel>
    {
        /// <summary>
        /// Only the first awakened instance's value matters, because LoadImage reads
        /// _instance._previewQuality; Awake may raise it to the device power and then caps it.
        /// </summary>
        [SerializeField] private GameEnums.DevicePower _previewQuality = GameEnums.DevicePower.HIGHT;
        /// <summary>
        /// Upper cap for the shared preview quality, applied in Awake after the device-power
        /// adjustment.
        /// </summary>
        [SerializeField] private GameEnums.DevicePower _maxPreviewQuality = GameEnums.DevicePower.HIGHT;
        [SerializeField] private Button _button;
        [SerializeField] private UIRectTransformTweenScale _imageScaleTweener;
        [SerializeField] private Text _idText;
        [SerializeField] private Image _backgroundImage;
        [SerializeField] private Image _outlineImage;
        [SerializeField] private Image[] _premiumImages;
        [SerializeField] private Image[] _videoImages;
        [SerializeField] private Image[] _doneImages;
        [SerializeField] private Image[] _bonusImages;
        [SerializeField] private RectTransform _container;
        /// <summary>
        /// Played forward when this item is selected and backward in OnZoomOut.
        /// </summary>
        [SerializeField] protected IUITweener[] _previewTweeners;

        /// <summary>
        /// Fields with no fallback are reached through the static accessors below via _instance, so
        /// they must be injected into that first instance.
        /// </summary>
        [Inject] private readonly RuntimeGameConfig __runtimeGameConfig;
        [Inject] private readonly UIPremiumImageBanner premiumImageBanner;
        [Inject] private readonly AdsManager __adsManager;
        [Inject] private readonly UIPaidBannerManager __paidBanner;
        [Inject] private SceneLoader __sceneLoader;
        [Inject] private IAPManager __iapManager;

        private bool _caching = true;
        /// <summary>
        /// Cleared through SetActive; OnClick ignores taps while this is false.
        /// </summary>
        private bool _active = true;
        /// <summary>
        /// Falls back to SceneLoader.Instance when injection left the field null, and stores the
        /// result so the fallback runs only once.
        /// </summary>
        private SceneLoader sceneLoader
        {
            get
            {
                if (__sceneLoader == null)
                    return __sceneLoader = SceneLoader.Instance;
                return __sceneLoader;
            }
        }
        /// <summary>
        /// Same lazy fallback as sceneLoader, here to IAPManager.Instance; virtual so subclasses
        /// can supply another manager.
        /// </summary>
        protected virtual IAPManager iapManager
        {
            get
            {
                if (__iapManager == null)
                    return __iapManager = IAPManager.Instance;
                return __iapManager;
            }
        }
        /// <summary>
        /// One shared half-second wait reused by every impression poll, so no wait object is
        /// allocated per loop.
        /// </summary>
        private static readonly WaitForSeconds _waiter = new WaitForSeconds(0.5f);

        /// <summary>
        /// Set by the first instance to Awake and never replaced here; the static accessors below
        /// dereference it, so using them before any Awake throws NullReferenceException.
        /// </summary>
        private static UIImageItem _instance;
        protected static SceneLoader _sceneLoader { get { return _instance.sceneLoader; } }
        protected static RuntimeGameConfig _runtimeGameConfig { get { return _instance.__runtimeGameConfig; } }
        protected static IAPManager _iapManager { get { return _instance.iapManager; } }
        protected static UIPremiumImageBanner _premiumImageBanner { get { return _instance.premiumImageBanner; } }
        protected static AdsManager _adsManager { get { return _instance.__adsManager; } }
        protected static UIPaidBannerManager _paidBanner { get { return _instance.__paidBanner; } }

        /// <summary>
        /// True when the current bytes came from the user's own saved work; it chooses the format
        /// and resolution in SetImage(ref bytes).
        /// </summary>
        private bool _userScreenshot;
        /// <summary>
        /// Quality of the last screenshot request. It sets the decode resolution and the texture
        /// id, and SelectImageCoroutine checks it to decide whether to fetch HIGHT.
        /// </summary>
        private GameEnums.DevicePower _loadPreviewQuality;
        /// <summary>
        /// Guards against double selection; the open, banner and zoom-out paths clear it again.
        /// </summary>
        private bool _selected;
        /// <summary>
        /// True while another item is zoomed; Start waits for it to clear before firing its enable
        /// signal.
        /// </summary>
        private bool _otherItemSelected;
        /// <summary>
        /// Set when SetImage got a null texture; for a completed image it forces GenerateScreen
        /// mode in OpenStartedImage.
        /// </summary>
        private bool _badTexture;

        private Coroutine _impressionCoroutine;
        private RectTransform _imageListRectTransform;
        private bool _countedImpressed;
        private Coroutine _countedImpressedCoroutine;

        public RectTransform Container { get { return _container; } }
        public RectTransform GetImageRectTransform { get { return _image.rectTransform; } }

        /// <summary>
        /// Viewport used for the visibility checks. It is found lazily from the nearest parent
        /// ScrollRect, and stays null without one, which turns impression tracking off.
        /// </summary>
        public RectTransform ImageListRectTransform
        {
            get
            {
                if (_imageListRectTransform == null)
                {
                    var scrollrect = GetComponentInParent<ScrollRect>();
                    if (scrollrect != null)
                    {
                        _imageListRectTransform = scrollrect.transform as RectTransform; 
                    }
                }
                return _imageListRectTransform;
            }
            set
            {
                _imageListRectTransform = value;
            }
        }

        /// <summary>
        /// Only the first instance works out the shared preview quality. When the configured value
        /// is not HIGHT, a device power that compares greater or equal replaces it; the result is
        /// then capped at _maxPreviewQuality. Every instance wires its own click and debug label.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (_instance == null)
            {
                _instance = this;
                if (_previewQuality != GameEnums.DevicePower.HIGHT)
                {
                    var devicePower = _gameConfig.GetDevicePower;
                    if (devicePower >= _previewQuality)
                        _previewQuality = devicePower;
                }
                if (_previewQuality > _maxPreviewQuality)
                {
                    _previewQuality = _maxPreviewQuality;
                }
            }

            if (_button != null)
                _button.onClick.AddListener(OnClick);
            if (_idText != null)
                _idText.enabled = DebugModeManager.isDebugBuild;
        }

        /// <summary>
        /// Waits one frame so rect sizes are laid out. The zoom target is 80% of the canvas width
        /// minus the tile width, used on both axes: a canvas of 1000 and a tile of 300 give 800 -
        /// 300 = 500.
        /// </summary>
        private IEnumerator Start()
        {
            yield return null;
            var scaler = GetComponentInParent<CanvasScaler>();
            if (scaler != null)
            {
                var width = scaler.GetComponent<RectTransform>().rect.width;
                var rt = GetComponent<RectTransform>();
                width *= .8f;
                width -= rt.rect.width;
                if (_imageScaleTweener != null)
                    _imageScaleTweener.SetFinishValue(new Vector2(width, width));
            }

            // Holds the enable signal back while another item is zoomed.
            yield return new WaitUntil(() => !_otherItemSelected);

            if (!string.IsNullOrEmpty(_imageItem.Key))
                _signalBus.Fire(new OnUIImageEnableSignal(_imageItem.Key));
        }

        /// <summary>
        /// Also called again from OnProgressImageUpdate to refresh the badges. Subscriptions happen
        /// only while _initializeSignals is false, and base.SetItem runs before the badge code
        /// reads _imageItem.
        /// </summary>
        public override void SetItem(string listType, KeyValuePair<string, ImageModel> imageItem)
        {
            if (!_initializeSignals)
            {
                _signalBus.Subscribe<OnSharingZoomoutSignal>(OnSharingZoomout);
                _signalBus.Subscribe<ContinueColoringImageSignal>(OnContinueColoringImage);
                _signalBus.Subscribe<OnUIImageItemSelectSignal>(OnUIImageItemSelect);
                _signalBus.Subscribe<OnSharingZoomoutFinishedSignal>(OnSharingZoomoutFinished);
                _signalBus.Subscribe<OnBuySubscriptionSignal>(OnBuySubscription);
                _signalBus.Subscribe<ProgressImageUpdateSignal>(OnProgressImageUpdate);
                _signalBus.Subscribe<ScreenshotImageUpdateSignal>(OnScreenshotImageUpdate);
            }

            base.SetItem(listType, imageItem);

            if (_outlineImage != null)
            {
                // The outline gets the category color and the plain background is switched off;
                // without an outline the background is left as it is.
                SetBackgroundColor(_outlineImage, imageItem.Value, listType);
                if (_backgroundImage != null)
                    _backgroundImage.enabled = false;
            }

            if (_imageItem.Value != null)
                _idText.text = _imageItem.Key;
            // The premium badge shows only for a premium image when the user has no subscription.
            SetPremium(Premium && !_iapManager.HasSubscription());
            if (_runtimeGameConfig.IsImageCompleted(_imageItem.Key))
            {
                foreach (var doneImage in _doneImages)
                    doneImage.enabled = true;
            }
            else
            {
                foreach (var doneImage in _doneImages)
                    doneImage.enabled = false;
            }
            if (_runtimeGameConfig.IsManualUnlocked(_imageItem.Key))
            {
                foreach (var bonusImage in _bonusImages)
                    bonusImage.enabled = true;
            }
            else
            {
                foreach (var bonusImage in _bonusImages)
                    bonusImage.enabled = false;
            }
        }

        /// <summary>
        /// Category choice: listType if it is a known category key, otherwise a random one of the
        /// model's categories, otherwise the empty key. The color is the category's own, else cyan
        /// for daily, red for popular, yellow for hidden, with alpha forced to 0.75. If none
        /// applies, the image color is left unchanged. The random pick can give a different color
        /// on each SetItem call.
        /// </summary>
        private void SetBackgroundColor(Image image, ImageModel imageItem, string listType)
        {
            if (image != null)
            {
                var categoryKey = string.Empty;
                if (_runtimeGameConfig.Categories.Categories.ContainsKey(listType))
                {
                    categoryKey = listType;
                }
                else if (_imageItem.Value.Categories.Length > 0)
                {
                    categoryKey = _imageItem.Value.Categories[UnityEngine.Random.Range(0, _imageItem.Value.Categories.Length)];
                }

                var category = _runtimeGameConfig.Categories.GetItem(categoryKey);
                var color = Color.clear;
                if (category != null) color = category.GetColor;
                else if (imageItem.Daily) color = Color.cyan;
                else if (imageItem.Popular) color = Color.red;
                else if (imageItem.Hidden) color = Color.yellow;
                if (!Color.clear.Equals(color))
                {
                    color.a = 0.75f;
                    image.color = color;
                }
            }
        }

        public void SetActive(bool value)
        {
            _active = value;
        }

        /// <summary>
        /// Polls every 0.5 s until an impression is counted or there is no viewport. It starts at
        /// most one 5-second confirmation at a time and clears its handle on exit so SetImage can
        /// start it again.
        /// </summary>
        private IEnumerator ImpressionCoroutine()
        {
            while (!_countedImpressed && _imageListRectTransform != null)
            {
                if (_countedImpressedCoroutine == null && CheckImpressed())
                {
                    _countedImpressedCoroutine = _coroutineManager.StartCoroutine(CountedImpressedCoroutine());
                }
                yield return _waiter;
            }
            _impressionCoroutine = null;
        }

        private Vector3 _imagePos;

        /// <summary>
        /// Works only once a texture is loaded. It maps the image center into viewport space and
        /// needs all four edges strictly inside the viewport, treating both rects as centered. With
        /// a viewport 800 tall and an image 200 tall at y = 250, the edges 150 and 350 fit inside
        /// ±400; at y = 320 the top edge, 420, fails.
        /// </summary>
        private bool CheckImpressed()
        {
            if (_image.texture != null)
            {
                _imagePos = _imageListRectTransform.InverseTransformPoint(GetImageRectTransform.position);
                if (_imagePos.y - GetImageRectTransform.rect.height / 2 > -_imageListRectTransform.rect.height / 2)
                    if (_imagePos.y + GetImageRectTransform.rect.height / 2 < _imageListRectTransform.rect.height / 2)
                        if (_imagePos.x - GetImageRectTransform.rect.width / 2 > -_imageListRectTransform.rect.width / 2)
                            if (_imagePos.x + GetImageRectTransform.rect.width / 2 < _imageListRectTransform.rect.width / 2)
                                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts the impression only if the tile is still fully visible after 5 seconds, so a
        /// quick scroll-past does not log. It then clears its handle so polling can retry if the
        /// check failed.
        /// </summary>
        private IEnumerator CountedImpressedCoroutine()
        {
            yield return new WaitForSeconds(5);
            if (CheckImpressed())
            {
                _countedImpressed = true;
                AnalyticsManager.LogImageImpressions(_imageItem.Key, _listType);
            }
            _countedImpressedCoroutine = null;
        }

        /// <summary>
        /// Decode settings depend on whether the bytes are the user's own screenshot and on the
        /// quality that was requested.
        /// </summary>
        protected override void SetImage(ref byte[] bytes)
        {
            SetImage(ref bytes, _gameConfig.GetScreenshotsImageFormat(_userScreenshot), _gameConfig.GetScreenshotsResolution(_loadPreviewQuality, _userScreenshot));
        }

        /// <summary>
        /// A null texture marks the item bad. Once a real texture shows, impression polling starts
        /// unless it is already running or already counted; the getter call here is what first
        /// looks up the ScrollRect.
        /// </summary>
        protected override void SetImage(Texture2D texture)
        {
            _badTexture = texture == null;
            base.SetImage(texture);
            if (_image != null && _image.texture != null && _impressionCoroutine == null && !_countedImpressed && ImageListRectTransform != null)
            {
                _impressionCoroutine = _coroutineManager.StartCoroutine(ImpressionCoroutine());
            }
        }

        /// <summary>
        /// Loads only when no load is in flight, a model is set, it has a HIGHT screenshot and
        /// nothing is shown yet. Source order: the user's saved work at the shared preview quality,
        /// then the catalog screenshot at that quality, then HIGHT. If bytes are already held but
        /// no texture, the base end-drag handler is called instead, unless a drag is under way.
        /// </summary>
        protected override void LoadImage()
        {
            if (!_loadingTexture)
            {
                if (_imageItem.Value != null)
                {
                    if (_imageItem.Value.ContainsScreenshot(GameEnums.DevicePower.HIGHT) && _image.texture == null)
                    {
                        if (textureBytes == null || textureBytes.Length == 0)
                        {
                            // Marked before requesting; cleared by the LoadImage(id, data, user)
                            // callback when the id matches.
                            _loadingTexture = true;
                            var success = LoadUserScreenshot(_instance._previewQuality);
                            if (!success)
                            {
                                if (!string.IsNullOrEmpty(_imageItem.Value.GetScreenshot(_instance._previewQuality)))
                                {
                                    // Counted as success once the request is issued, so
                                    // LoadFullImage is skipped whatever the outcome of this load.
                                    LoadImage(_imageItem.Value.GetScreenshot(_instance._previewQuality), _instance._previewQuality);
                                    success = true;
                                }
                            }
                            if (!success)
                            {
                                LoadFullImage();
                            }
                        }
                        else
                        {
                            if (!_draging)
                            {
                                OnUIImageListEndDrag(_listType);
                            }
                        }
                    }
                }
            }
            // Queues the model's asset for caching; setting the flag first keeps it to one call
            // until the flag is cleared again.
            if (!_caching)
            {
                if (_imageItem.Value != null)
                {
                    _caching = true;
                    _fileManager.CacheImageAsset(_imageItem.Value.Asset);
                }
            }
        }

        /// <summary>
        /// Byte callback for every screenshot request. Data for another id only logs a warning, so
        /// a late response cannot overwrite the bytes of whatever item this tile now shows.
        /// </summary>
        private void LoadImage(string id, byte[] data, bool user)
        {
            if (id.Equals(GetItemId))
            {
                _loadingTexture = false;
                _userScreenshot = user;
                textureBytes = data;
            }
            else
            {
                DebugManager.LogWarningFormat("LoadImage: {0} / {1}", id, GetItemId);
            }
        }

        /// <summary>
        /// Tries the user's screenshot only for images already worked on. The out parameter records
        /// the quality actually found in _loadPreviewQuality.
        /// </summary>
        private bool LoadUserScreenshot(GameEnums.DevicePower level)
        {
            if (_runtimeGameConfig.IsImageWorkedOn(_imageItem.Key))
            {
                return _fileManager.LoadScreenshotFile(_imageItem.Key, _imageItem.Value, level, false, LoadImage, SetImage, out _loadPreviewQuality);
            }
            return false;
        }

        /// <summary>
        /// The quality is recorded before the request so that SetImage(ref bytes), run from the
        /// callback, decodes at the matching resolution.
        /// </summary>
        private void LoadImage(string image, GameEnums.DevicePower power)
        {
            _loadPreviewQuality = power;
            _fileManager.LoadScreenshotFile(_imageItem.Key, image, false, LoadImage, SetImage);
        }

        private void LoadFullImage()
        {
            _loadPreviewQuality = GameEnums.DevicePower.HIGHT;
            _fileManager.LoadScreenshotFile(_imageItem.Key, _imageItem.Value.GetScreenshot(GameEnums.DevicePower.HIGHT), false, LoadImage, SetImage);
        }

        private void LoadMediumImage()
        {
            _loadPreviewQuality = GameEnums.DevicePower.MEDIUM;
            _fileManager.LoadScreenshotFile(_imageItem.Key, _imageItem.Value.GetScreenshot(GameEnums.DevicePower.MEDIUM), false, LoadImage, SetImage);
        }

        private void LoadMiniImage()
        {
            _loadPreviewQuality = GameEnums.DevicePower.LOW;
            _fileManager.LoadScreenshotFile(_imageItem.Key, _imageItem.Value.GetScreenshot(GameEnums.DevicePower.LOW), false, LoadImage, SetImage);
        }

		/// <summary>
		/// Ignored while SetActive(false) is in effect; a tap never forces ads off.
		/// </summary>
		private void OnClick()
		{
			if (!_active)
				return;
			
            SelectImage(false);
        }

        /// <summary>
        /// The _selected guard keeps repeated taps from starting more than one selection coroutine.
        /// </summary>
        public void SelectImage(bool forceDisableAds)
        {
            if (!_selected)
            {
                _selected = true;
                _coroutineManager.StartCoroutine(SelectImageCoroutine(forceDisableAds));
            }
        }

        /// <summary>
        /// If the preview is below HIGHT and the image is unstarted or has a HIGHT user screenshot,
        /// it requests HIGHT. The byte callback is accepted only while this item is still selected
        /// and shows the same id. It waits just one frame, not for the load, then stores the list
        /// and daily date statically and branches on whether the image was started.
        /// </summary>
        private IEnumerator SelectImageCoroutine(bool forceDisableAds)
        {
            if (_loadPreviewQuality != GameEnums.DevicePower.HIGHT)
            {
                if (!_runtimeGameConfig.IsImageWorkedOn(_imageItem.Key)
                || _fileManager.CheckUserScreenshot(_imageItem.Value.GetScreenshot(GameEnums.DevicePower.HIGHT)))
                {
                    _fileManager.LoadScreenshotFile(_imageItem.Key, _imageItem.Value.GetScreenshot(GameEnums.DevicePower.HIGHT), true, (key, result, user) =>
                    {
                        if (_selected && key == GetItemId)
                        {
                            UnloadTexture(true);
                            _loadPreviewQuality = GameEnums.DevicePower.HIGHT;
                            _loadingTexture = false;
                            _userScreenshot = user;
                            textureBytes = result;
                        }
                    }
                    , (texture) =>
                    {
                        UnloadTexture(true);
                        _loadPreviewQuality = GameEnums.DevicePower.HIGHT;
                        SetImage(texture);
                    });
                    yield return null;
                }
            }
            RuntimeGameConfig.CategoryItemKey = _listType;
            RuntimeGameConfig.DailyDate = _imageItem.Value.DailyDate;
            if (_runtimeGameConfig.IsImageWorkedOn(_imageItem.Key))
            {
                OpenStartedImage(forceDisableAds);
            }
            else
            {
                StartColoringImage(forceDisableAds);
            }
        }

        /// <summary>
        /// The zoom-preview path runs for completed images, and for non-daily started images when
        /// remote config allows removing works. A completed image with a bad texture or no user
        /// screenshot at the current quality opens the viewer in GenerateScreen mode without ads.
        /// Otherwise it fires the select signal, which every item handles, scales this tile up and
        /// hides the premium badge while zoomed. All other started images go straight to
        /// continue-coloring.
        /// </summary>
        protected virtual void OpenStartedImage(bool forceDisableAds)
        {
            if (_runtimeGameConfig.IsImageCompleted(_imageItem.Key)
            || (!_imageItem.Value.Daily && _gameConfig.GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.can_remove_works, false)))
            {
                if (_runtimeGameConfig.IsImageCompleted(_imageItem.Key))
                {
                    if (_badTexture || !_fileManager.CheckUserScreenshot(_imageItem.Value.GetScreenshot(_loadPreviewQuality)))
                    {
                        RuntimeGameConfig.ImageColoringMode = GameEnums.ImageColoringMode.GenerateScreen;
                        LoadViewer(false);
                        return;
                    }
                }
                AudioManager.PlayOneShot(GameEnums.Sounds.pop_open);
                RuntimeGameConfig.ImageItemKey = _imageItem.Key;
                _signalBus.Fire(new OnUIImageItemSelectSignal(this, GetTexture, _runtimeGameConfig.IsImageCompleted(_imageItem.Key)));
                _imageScaleTweener.Play(true, _coroutineManager);
                if (Premium && !_iapManager.HasSubscription())
                {
                    SetPremium(false);
                }
            }
            else
            {
                OnContinueColoringImage(true, forceDisableAds);
            }
        }

        protected virtual void StartColoringImage(bool forceDisableAds)
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.on_item_select);
            CheckImageForStartColoringImage(forceDisableAds);
        }

        /// <summary>
        /// Opens the coloring scene when the image is free, the user is subscribed or ads are
        /// forced off. Otherwise it clears _selected so the tile can be tapped again, and shows the
        /// special banner or else the paid banner.
        /// </summary>
        protected virtual void CheckImageForStartColoringImage(bool forceDisableAds)
        {
            RuntimeGameConfig.ImageColoringMode = GameEnums.ImageColoringMode.Coloring;
            if ((!Premium || _iapManager.HasSubscription()) || forceDisableAds)
            {
                LoadSceneForStartColoringImage(forceDisableAds);
            }
            else
            {
                _selected = false;
                if (!_iapManager.HasSubscription() && !CheckSpecialBannerForStartColoringImage())
                {
                    OpenPaidBannerForStartColoringImage();
                }
            }
        }

        /// <summary>
        /// When a texture is shown, the RawImage with its size and position is handed to the
        /// viewer, and _needUnload is cleared first. Ads run unless the user is subscribed or ads
        /// are forced off.
        /// </summary>
        protected virtual void LoadSceneForStartColoringImage(bool forceDisableAds)
        {
            _selected = false;
            if (_image != null && _image.texture != null)
            {
                _needUnload = false;
                LoadViewer(!_iapManager.HasSubscription() && !forceDisableAds, _image, _image.rectTransform.rect.size, _image.transform.position);
            }
            else
            {
                LoadViewer(!_iapManager.HasSubscription() && !forceDisableAds);
            }
        }

        /// <summary>
        /// The special banner shows only when config enables it and no rewarded ad can be shown.
        /// Returning true stops the paid banner, and a positive result opens the viewer without
        /// ads.
        /// </summary>
        protected virtual bool CheckSpecialBannerForStartColoringImage()
        {
            if (_gameConfig.ShowSpecialBanner && !_adsManager.CanRewardAd())
            {
                _paidBanner.OpenSpecialBanner((result) =>
                {
                    if (result)
                    {
                        LoadViewer(false);
                    }
                }, GameEnums.BannerPlacements.premium_image);
                return true;
            }
            return false;
        }

        protected virtual void OpenPaidBannerForStartColoringImage()
        {
            // A successful banner opens the viewer without ads; dismissal does nothing, since
            // _selected was already cleared.
            _premiumImageBanner.OpenBanner(_imageItem.Key, _imageItem.Value, true, () =>
            {
                LoadViewer(false);
            }, () =>
            {

            });
        }

        protected virtual void LoadViewer(bool ads)
        {
            _sceneLoader.LoadViewer(_imageItem.Key, ads, _listType);
        }

        protected virtual void LoadViewer(bool ads, RawImage image, Vector2 sizeDelta, Vector2 position)
        {
            _sceneLoader.LoadViewer(_imageItem.Key, ads, image, sizeDelta, position, _listType);
        }

        protected virtual Texture GetTexture()
        {
            return _image.texture;
        }

        /// <summary>
        /// The screenshot id at the last requested quality, so the texture id follows quality
        /// upgrades.
        /// </summary>
        protected override string GetTextureId()
        {
            return _imageItem.Value.GetScreenshot(_loadPreviewQuality);
        }

        protected override void StopLoadingTween()
        {
            base.StopLoadingTween();
        }

        protected virtual void OnUIImageItemSelect(OnUIImageItemSelectSignal signal)
        {
            OnUIImageItemSelect(signal.ImageItem, signal.Finished);
        }

        /// <summary>
        /// Every other item marks _otherItemSelected and zooms out, which does nothing unless it
        /// was selected; the chosen item plays its preview tweeners forward.
        /// </summary>
        protected virtual void OnUIImageItemSelect(UIImageItem item, bool completed)
        {
            if (item != this)
            {
                _otherItemSelected = true;
                OnZoomOut();
            }
            else
            {
                foreach (var previewTweener in _previewTweeners)
                {
                    previewTweener.Play(true, _coroutineManager);
                }
                _otherItemSelected = false;
            }
        }

        /// <summary>
        /// Resets the impression state so a reloaded texture can be counted again, and cancels any
        /// pending 5-second confirmation.
        /// </summary>
        protected override void UnloadTexture(bool force = false)
        {
            base.UnloadTexture(force);
            _countedImpressed = false;
            if (_countedImpressedCoroutine != null && _coroutineManager != null)
            {
                _coroutineManager.StopCoroutine(_countedImpressedCoroutine);
                _countedImpressedCoroutine = null;
            }
        }

        protected virtual void OnSharingZoomout()
        {
            OnZoomOut();
        }

        /// <summary>
        /// Lets a waiting Start go on to fire its enable signal.
        /// </summary>
        protected virtual void OnSharingZoomoutFinished()
        {
            _otherItemSelected = false;
        }

        /// <summary>
        /// Only the selected item reverses: the premium badge comes back for unsubscribed users,
        /// the tweeners play backward and the selection clears.
        /// </summary>
        protected virtual void OnZoomOut()
        {
            if (_selected)
            {
                if (Premium && !_iapManager.HasSubscription())
                {
                    SetPremium(true);
                }
                for (var i = 0; i < _previewTweeners.Length; i++)
                {
                    _previewTweeners[i].Play(false, _coroutineManager);
                }
                _imageScaleTweener.Play(false, _coroutineManager);
                _selected = false;
            }
        }

        protected virtual void OnContinueColoringImage(ContinueColoringImageSignal signal)
        {
            OnContinueColoringImage(signal.Continue, false);
        }

        /// <summary>
        /// Only the selected item reacts. isContinue picks Continue or Restart mode. Unlike the
        /// start path, ads here also need the image to be non-premium.
        /// </summary>
        protected virtual void OnContinueColoringImage(bool isContinue, bool forceDisableAds = false)
        {
            if (_selected)
            {
                RuntimeGameConfig.ImageColoringMode = isContinue ? GameEnums.ImageColoringMode.Continue : GameEnums.ImageColoringMode.Restart;
                if (_image.texture != null)
                {
                    _needUnload = false;
                    LoadViewer(!forceDisableAds && !Premium && !_iapManager.HasSubscription(), _image, _image.rectTransform.rect.size, _image.transform.position);
                }
                else
                {
                    LoadViewer(!forceDisableAds && !Premium && !_iapManager.HasSubscription());
                }
                _selected = false;
            }
        }

        protected virtual void OnProgressImageUpdate(ProgressImageUpdateSignal signal)
        {
            OnProgressImageUpdate(signal.ImageId);
        }

        /// <summary>
        /// Re-runs SetItem for the matching key while enabled, refreshing the done, bonus and
        /// premium badges.
        /// </summary>
        protected virtual void OnProgressImageUpdate(string imageId)
        {
            if (!string.IsNullOrEmpty(imageId))
            {
                if (_imageItem.Key.Equals(imageId))
                {
                    if (_enabled)
                    {
                        SetItem(_listType, _imageItem);
                    }
                }
            }
        }

        protected virtual void OnScreenshotImageUpdate(ScreenshotImageUpdateSignal signal)
        {
            OnScreenshotImageUpdate(signal.ImageId);
        }

        /// <summary>
        /// Forces an unload and reload so the matching item shows its new screenshot; LoadImage
        /// needs the texture cleared to load again.
        /// </summary>
        protected virtual void OnScreenshotImageUpdate(string imageId)
        {
            if (!string.IsNullOrEmpty(imageId))
            {
                if (_imageItem.Key.Equals(imageId))
                {
                    if (_enabled)
                    {
                        UnloadTexture(true);
                        LoadImage();
                    }
                }
            }
        }

        /// <summary>
        /// A remote flag picks which icon set marks premium images: video icons when it is true,
        /// premium icons otherwise. Both sets hide when premium is false, and null entries are
        /// skipped.
        /// </summary>
        protected virtual void SetPremium(bool premium)
        {
            var videoPremium = _gameConfig.GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.video_icon_for_premium_image, false);
            foreach (var premiumImage in _premiumImages)
            {
                if (premiumImage != null)
                {
                    premiumImage.enabled = premium && !videoPremium;
                }
            }
            foreach (var videoImage in _videoImages)
            {
                if (videoImage != null)
                {
                    videoImage.enabled = premium && videoPremium;
                }
            }

        }

        protected virtual void OnBuySubscription()
        {
            SetPremium(false);
        }

        private bool Premium { get { return _runtimeGameConfig.IsPremium(_imageItem.Value); } }

        /// <summary>
        /// Stops impression polling and clears its handle so SetImage can restart it after
        /// re-enabling.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            if (_impressionCoroutine != null && _coroutineManager != null)
            {
                _coroutineManager.StopCoroutine(_impressionCoroutine);
                _impressionCoroutine = null;
            }
        }
    }
}
