/*
 * Runs the coloring viewer's scene logic: loading the image asset, preparing its collider buffers
 * and symbol panel, hiding the splash screen and turning taps into coloring actions. Tick reads a
 * released tap, converts it to world space and hands a hit test to the checker that came with the
 * selected symbol. The hit test picks an unfinished layer item the symbol may color, and
 * ClickAction fires ActionLayerImageSignal for the items to color plus UseSymbolSignal. Window,
 * banner and sharing-zoom signals keep an open-window count that gates the interstitial on resume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
    public class ViewerManager : IInitializable, IDisposable, ITickable
    {
        #region Dependencies

        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject] private readonly GameConfig _gameConfig;
        [Inject] private readonly CoroutineManager _coroutineManager;
        [Inject] private readonly FileManager _fileManager;
        [Inject] private readonly UISymbolsPanel _symbolPanel;
        [Inject] private readonly ViewerCameraManager _pinchZoom;
        [Inject] private readonly NativePopupManager _nativePopupManager;
        [Inject] private readonly TutorialManager _tutorialManager;
        [Inject] private readonly VibroManager _vibroManager;
        [Inject] private readonly UISplashScreen _splashScreen;
        [Inject] private readonly IAPManager _iapManager;
        [Inject] private readonly AdsManager _adsManager;
        [Inject] private readonly SignalBus _signalBus;
        [Inject] private readonly MonoBehaviourManager _monoBehaviourManager;
        #endregion

        #region Values

        private LayerSymbolItem _currentSymbol;
        /// <summary>
        /// Supplied together with the selected symbol; Tick passes the hit test to it as a callback
        /// rather than calling CheckColliders directly.
        /// </summary>
        private Action<Action> _canUseChecker;
        /// <summary>
        /// Selection saved when a sharing zoom begins and restored when it ends.
        /// </summary>
        private LayerSymbolItem _saveCurrentSymbol;
        private ImageModel _imageItem;
        private AssetImage _assetImage;
        private bool _assetImageInitialized;
        /// <summary>
        /// Scratch list for the components hit by one tap, cleared and refilled on each tap.
        /// </summary>
        private readonly List<LayerImageItem> _layerImages = new List<LayerImageItem>();
        private Vector2 _mousePos;
        /// <summary>
        /// Items to color for the magic wand and all-in symbols. It is created with capacity equal
        /// to the asset's element count, which also sizes the collider buffers.
        /// </summary>
        private List<LayerImageItem> _actionItems;
        private Camera _camera;
        private static readonly LayerMask _layerMask = LayerMask.GetMask(new[] { "LayerImage" });

        /// <summary>
        /// Only one of these buffers is created, chosen by the asset's UsePhysics2D flag;
        /// CheckColliders uses the same flag to pick it.
        /// </summary>
        private Collider[] _colliders3D;
        private Collider2D[] _colliders2D;

        /// <summary>
        /// Counts nested windows instead of holding a flag: true adds one, and false removes one
        /// but never goes below zero. A shown banner plus an open window give 2; closing the window
        /// leaves 1, so the property still reads open.
        /// </summary>
        private bool _openWindow
        {
            get => _openWindowCount != 0;
            set
            {
                if (value)
                {
                    _openWindowCount += 1;
                }
                else
                {
                    if (_openWindowCount != 0)
                    {
                        _openWindowCount -= 1;
                    }
                }
            }
        }
        private int _openWindowCount;
        /// <summary>
        /// Time of the latest pause or resume event; the default value makes the first pause-length
        /// check pass.
        /// </summary>
        private DateTime _lastPauseTime;
        private float _globalProgressValue;

        #endregion


        #region Builtin methods

        public void Initialize()
        {
            // The asset is loaded only when the key and the image's asset name are both set.
            // Without it the splash sequence never starts, but the subscriptions below still go
            // in.
            if (!string.IsNullOrEmpty(RuntimeGameConfig.ImageItemKey))
            {
                _imageItem = _runtimeGameConfig.Images.GetImage(RuntimeGameConfig.ImageItemKey);
                if (_imageItem != null && !string.IsNullOrEmpty(_imageItem.Asset))
                {
                    _fileManager.LoadImageAsset(_imageItem.Asset, _gameConfig.AssetImagePosition,
                        LoadAssetImage);
                }
            }
            _signalBus.Subscribe<SetSymbolSignal>(SetSymbol);
            _signalBus.Subscribe<OnSharingZoominSignal>(OnSharingZoomin);
            _signalBus.Subscribe<OnSharingZoomoutSignal>(OnSharingZoomout);
            _signalBus.Subscribe<InitializeAssetImageSignal>(OnInitializeAssetImage);
            _signalBus.Subscribe<ProgressImageItemsSignal>(OnProgressImage);
            _signalBus.Subscribe<OnWindowSignal>(OnWindowStatus);
            _signalBus.Subscribe<ScrollBannerViewSignal>(OnScrollBannerView);

            // Records the key even when it is empty or no asset was loaded.
            _runtimeGameConfig.UserData.LastColoringImageId = RuntimeGameConfig.ImageItemKey;
            if (_camera == null)
            {
                _camera = Camera.main;
            }
            _monoBehaviourManager.OnApplicationPauseSignal += OnApplicationPause;
        }

        private void OnWindowStatus(OnWindowSignal signal)
        {
            _openWindow = signal.Status;
        }

        private void OnScrollBannerView(ScrollBannerViewSignal signal)
        {
            _openWindow = signal.Show;
        }

        private void LoadAssetImage(AssetImage image)
        {
            // A null asset marks the file as bad and shows an error popup whose OK button fires
            // EndViewerSignal to leave the viewer.
            if (image != null)
            {
                _coroutineManager.StartCoroutine(LoadAssetImageCoroutine(image, InitializeAssetImage));
            }
            else
            {
                _fileManager.BadAssetImageFile(_imageItem.Asset);
                _nativePopupManager.ShowPopup(Briralix.Localization.LocalizationKey.error_message_title, Briralix.Localization.LocalizationKey.error_message_cantload,
                    Briralix.Localization.LocalizationKey.ok, () => { _signalBus.Fire<EndViewerSignal>(); });
            }
        }

        private IEnumerator LoadAssetImageCoroutine(AssetImage image, Action callback)
        {
            _assetImage = image;
            yield return new WaitForEndOfFrame();
            // After waiting for the frame end, the asset gets its dependencies from the scene's
            // SceneContext container before its Initialize runs.
            UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Inject(image);
            _assetImage.Initialize();

            _actionItems = new List<LayerImageItem>(_assetImage.GetImageElements().Count);

            // One buffer slot per ten elements, at least three: 45 elements give 4, and 20 give 2,
            // raised to 3. The overlap calls fill at most this many slots, so further overlapping
            // colliders are not seen on that tap.
            var colliderBufferSize = _actionItems.Capacity / 10;
            if (colliderBufferSize < 3)
            {
                colliderBufferSize = 3;
            }

            if (!_assetImage.UsePhysics2D)
            {
                _colliders3D = new Collider[colliderBufferSize];
            }
            else
            {
                _colliders2D = new Collider2D[colliderBufferSize];
            }

            callback();
        }

        private void InitializeAssetImage()
        {
            _coroutineManager.StartCoroutine(InitializeAssetImageCoroutine());
        }

        private void OnInitializeAssetImage()
        {
            _assetImageInitialized = true;
        }

        private IEnumerator InitializeAssetImageCoroutine()
        {
            yield return new WaitForEndOfFrame();
            // Outside GenerateScreen, the symbols go to the panel and either the tutorial or the
            // banner and start analytics begin. In every mode the coroutine then waits for
            // InitializeAssetImageSignal, fires the partial top tween, waits a second and fires
            // the full tween once the splash screen has hidden.
            if (RuntimeGameConfig.ImageColoringMode != GameEnums.ImageColoringMode.GenerateScreen)
            {
                _symbolPanel.SetSymbols(_assetImage.GetSymbols());
                if (TutorialManager.Activate)
                {
                    _adsManager.HideBanner();
                    _coroutineManager.StartCoroutine(TutorialActivate());
                }
                else
                {
                    _adsManager.ShowBanner();
                    AnalyticsManager.LogColoringStart(RuntimeGameConfig.ImageItemKey, RuntimeGameConfig.ViewerSource, RuntimeGameConfig.CategoryItemKey);
                }
            }
            yield return new WaitUntil(() => _assetImageInitialized);

            _signalBus.Fire(new PlayViewerTweenSignal(false));
            yield return new WaitForSeconds(1f);
            _splashScreen.Hide(() =>
            {
                _signalBus.Fire(new PlayViewerTweenSignal(true));
            });
        }

        private IEnumerator TutorialActivate()
        {
            yield return new WaitForSeconds(0.5f);
            _tutorialManager.CheckAction(GameEnums.TutorialAction.Initialize);
        }

        public void Dispose()
        {
            // Leave analytics are logged only when an asset was loaded and the image is still in
            // progress; a progress of 0.734 is reported as 73.
            if (_assetImage != null && _runtimeGameConfig.IsImageInprogress(RuntimeGameConfig.ImageItemKey))
            {
                AnalyticsManager.LogColoringLeave(RuntimeGameConfig.ImageItemKey, Time.timeSinceLevelLoad,
                    GetGlobalProgress(), RuntimeGameConfig.ViewerSource, RuntimeGameConfig.CategoryItemKey);
            }

            RuntimeGameConfig.ViewMode = GameEnums.ImageListMode.WorkHistory;
            _monoBehaviourManager.OnApplicationPauseSignal -= OnApplicationPause;
        }

        private int GetGlobalProgress()
        {
            return Mathf.RoundToInt(_globalProgressValue * 100);
        }

        private void OnProgressImage(ProgressImageItemsSignal itemsSignal)
        {
            _globalProgressValue = itemsSignal.Progress;
        }

        public void Tick()
        {
            // A tap counts on button release while the camera manager's touch phase is Canceled or
            // Began and the pointer is not over UI; without a selected symbol nothing more
            // happens.
            if (Input.GetMouseButtonUp(0) && (_pinchZoom.TouchPhase == TouchPhase.Canceled ||
                           _pinchZoom.TouchPhase == TouchPhase.Began) && !_pinchZoom.IsPointerOverUIObject())
            {
                if (_currentSymbol != null)
                {
                    _mousePos = Input.mousePosition;
                    // Positions outside the screen are dropped before conversion to world space.
                    if (_mousePos.x < 0 || _mousePos.x >= Screen.width || _mousePos.y < 0 || _mousePos.y >= Screen.height)
                    {
                        return;
                    }
                    _mousePos = (Vector2)_camera.ScreenToWorldPoint(_mousePos);
                    // The checker decides whether the hit test runs; the lambda reads _mousePos
                    // when invoked, not when created.
                    _canUseChecker(()=>CheckColliders(_mousePos));
                }
            }
        }
        #endregion

        #region Colliders

        private void CheckColliders(Vector2 mousePos)
        {
            if (!_assetImage.UsePhysics2D)
            {
                CheckColliders3D(mousePos);
            }
            else
            {
                CheckColliders2D(mousePos);
            }
        }

        private void CheckColliders3D(Vector2 mousePos)
        {
            // The sphere is centred at depth 1 with radius 0.5 times the zoom factor; a factor of
            // 2 gives a radius of 1.
            int count = Physics.OverlapSphereNonAlloc(new Vector3(mousePos.x, mousePos.y, 1), 0.5f * _pinchZoom.ZoomCoef,
                _colliders3D, _layerMask);
            if (count > 0)
            {
                CheckColliders(_colliders3D, count);
            }
        }

        private void CheckColliders2D(Vector2 mousePos)
        {
            int count = Physics2D.OverlapCircleNonAlloc(mousePos, 0.5f * _pinchZoom.ZoomCoef, _colliders2D, _layerMask);
            if (count > 0)
            {
                CheckColliders(_colliders2D, count);
            }
        }

        private void CheckColliders(IEnumerable<Component> colliders, int count)
        {
            _layerImages.Clear();
            // Only the first count entries belong to this tap, because the buffer keeps entries
            // from earlier taps beyond them.
            _layerImages.AddRange(
                colliders.Take(count).Select(i => i.GetComponent<LayerImageItem>()));
            // Takes the first unfinished hit, in overlap order, that ClickChecked accepts.
            // IsComplete is tested first, so ClickChecked and its tutorial checks run only for
            // unfinished items. With no match, the miss sound and heavy vibration play.
            var item = _layerImages.FirstOrDefault(i => !i.IsComplete && ClickChecked(_currentSymbol, i));
            if (item != null)
            {
                CheckClick(_currentSymbol, item, _mousePos);
            }
            else
            {
                AudioManager.PlayOneShot(GameEnums.Sounds.hitMissed);
                _vibroManager.PlayVibroHeavy();
            }
        }

        private void CheckClick(LayerSymbolItem symbolItem, LayerImageItem item, Vector2 clickPosition)
        {
            ClickAction(symbolItem, item, clickPosition);
        }

        private bool ClickChecked(LayerSymbolItem symbolItem, LayerImageItem item)
        {
            // A plain symbol must share the item's key, while the magic wand and all-in accept any
            // item. In the tutorial each also needs the tutorial manager to accept its action, and
            // the wand and all-in also need the item's key at index 2 and 3 of the asset's symbol
            // list.
            switch (symbolItem.ItemType)
            {
                case GameEnums.SymbolItems.Symbol:
                    {
                        if (item.Key == symbolItem.Key)
                        {
                            if (!TutorialManager.Activate || _tutorialManager.CheckAction(GameEnums.TutorialAction.SymbolAction))
                            {
                                return true;
                            }
                        }

                        break;
                    }
                case GameEnums.SymbolItems.MagicWand:
                    {
                        if (!TutorialManager.Activate ||
                            (_assetImage.GetSymbols().FindIndex(i => i.Key == item.Key) == 2 &&
                             _tutorialManager.CheckAction(GameEnums.TutorialAction.MagicWardAction)))
                        {
                            return true;
                        }
                        break;
                    }
                case GameEnums.SymbolItems.AllIn:
                    {
                        if (!TutorialManager.Activate ||
                            (_assetImage.GetSymbols().FindIndex(i => i.Key == item.Key) == 3 &&
                             _tutorialManager.CheckAction(GameEnums.TutorialAction.AllInAction)))
                        {
                            return true;
                        }
                        break;
                    }
            }
            return false;
        }

        public void ClickAction(LayerSymbolItem symbolItem, LayerImageItem item = null, Vector2 clickPosition = default)
        {
            // Returns early without a symbol or a loaded asset. Every branch that continues ends
            // by firing UseSymbolSignal for the selected symbol with the true flag.
            if (symbolItem == null || _assetImage == null)
            {
                return;
            }
            AudioManager.PlayOneShot(GameEnums.Sounds.brushHit);
            if (_vibroManager != null)
            {
                _vibroManager.PlayVibroLite();
            }

            _signalBus.Fire(new OtherActionSignal());
            switch (symbolItem.ItemType)
            {
                case GameEnums.SymbolItems.Symbol:
                    {
                        AudioManager.PlayOneShot(GameEnums.Sounds.brushHit);
                        // A zero position counts as not given and is replaced by the current
                        // pointer in world space.
                        if (clickPosition == Vector2.zero)
                        {
                            clickPosition = _camera.ScreenToWorldPoint(Input.mousePosition);
                        }

                        _signalBus.Fire(new ActionLayerImageSignal(item, clickPosition));
                        break;
                    }
                case GameEnums.SymbolItems.MagicWand:
                    {
                        _actionItems.Clear();

                        _actionItems.AddRange(
                            item.Symbol.GetImageItems.Where(i => !i.IsComplete));

                        // Sorted by distance from the tap so that nearer items get the smaller
                        // delays.
                        _actionItems = _actionItems
                            .OrderBy(i => Vector2.Distance(i.transform.position, clickPosition)).ToList();
                        // Delays are spread over one second: 4 items get 0, 0.25, 0.5 and 0.75.
                        // With no unfinished items the loop does not run.
                        var timeOffset = 1f / _actionItems.Count;

                        for (int i = 0; i < _actionItems.Count; i++)
                        {
                            _signalBus.Fire(new ActionLayerImageSignal(_actionItems[i], _actionItems[i].transform.position, i * timeOffset));
                        }

                        _signalBus.Fire(new UseSymbolSignal(item.Symbol));
                        break;
                    }
                case GameEnums.SymbolItems.AllIn:
                    {
                        _actionItems.Clear();

                        _actionItems.AddRange(_assetImage.GetImageElements());

                        // The step counts all elements, finished ones included, and i indexes that
                        // full list. So with 5 elements, the second of them finished, the delays
                        // are 0, 0.4, 0.6 and 0.8.
                        var timeOffset = 1f / _actionItems.Count;

                        for (int i = 0; i < _actionItems.Count; i++)
                        {
                            if (!_actionItems[i].IsComplete)
                            {
                                _signalBus.Fire(new ActionLayerImageSignal(_actionItems[i],
                                    _actionItems[i].transform.position, i * timeOffset));
                            }
                        }

                        // Every symbol of the asset is marked used, not only those that still had
                        // unfinished items.
                        foreach (var allInSymbol in _assetImage.GetSymbols())
                        {
                            _signalBus.Fire(new UseSymbolSignal(allInSymbol));
                        }
                        break;
                    }
            }
            _signalBus.Fire(new UseSymbolSignal(symbolItem, true));
        }
        #endregion

        private void SetSymbol(SetSymbolSignal signal)
        {
            SetSymbol(signal.SymbolItem, signal.CanUseChecker);
            _signalBus.Fire(new OtherActionSignal());
        }

        private void SetSymbol(LayerSymbolItem symbol, Action<Action> canUseChecker)
        {
            // A different non-null symbol is ignored unless it has AutoSelect, and then the
            // checker is kept too. Null clears the selection but keeps the old checker, and
            // reselecting the same symbol only refreshes the checker.
            if (_currentSymbol != symbol)
            {
                if (symbol != null && !symbol.AutoSelect)
                {
                    return;
                }

                _currentSymbol = symbol;

                if (symbol != null)
                {
                    _canUseChecker = canUseChecker;
                }

            }
            else
            {
                if (symbol != null)
                {
                    _canUseChecker = canUseChecker;
                }
            }
        }

        private void OnSharingZoomin()
        {
            // Saves the selection and clears it through the same SetSymbolSignal path, then counts
            // the zoom as an open window so resuming plays no interstitial.
            _saveCurrentSymbol = _currentSymbol;
            if (_currentSymbol != null)
            {
                _signalBus.Fire(new SetSymbolSignal(null,null, false));
            }
            _openWindow = true;
        }

        private void OnSharingZoomout()
        {
            if (_saveCurrentSymbol != null)
            {
                // Restoring goes through SetSymbol while the selection is null, so the saved
                // symbol returns only if it has AutoSelect.
                _signalBus.Fire(new SetSymbolSignal(_saveCurrentSymbol, _canUseChecker, false));
            }
            _openWindow = false;
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Acts only on resume, with no window open, outside the tutorial, without a
            // subscription and with the remote flag on.
            if (!pauseStatus && !_openWindow && !TutorialManager.Activate && !_iapManager.HasSubscription() && _gameConfig.GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.play_inter_when_unpause, false))
            {
                // The remote value holds two minute counts split by a hyphen. With 3-60, the ad
                // plays when the pause lasted over 3 minutes, an interstitial was loaded within
                // the last 60 minutes, and the ads manager allows this placement.
                var interTimers = _gameConfig.GetRemoteConfigValue<string>(GameEnums.RemoteConfigs.timers_play_inter_when_unpause, null).Split('-').Select(int.Parse).ToArray();
                if (_lastPauseTime.AddMinutes(interTimers[0]) < DateTime.UtcNow
                    && _adsManager.LastLoadInterTime.AddMinutes(interTimers[1]) > DateTime.UtcNow
                    && _adsManager.CanInterstitial(AdsManager.InterstitialPlacement.OnApplicationUnpause))
                {
                    _adsManager.PlayInterstitial(AdsManager.InterstitialPlacement.OnApplicationUnpause, () => { });
                }
            }
            // Set on pause and resume alike, so during the resume check above it still holds the
            // pause time.
            _lastPauseTime = DateTime.UtcNow;
        }

        private void OnContinueColoringImage()
        {
            _saveCurrentSymbol = null;
        }
    }
}
