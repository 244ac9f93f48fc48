/*
 * Drives one coloring picture: it gathers the layer items from its symbols, restores or resets
 * saved progress, and reacts to bus signals for symbol use, taps, replays, zoom and saving. It
 * reports progress and completion back through signals. Initialize must run first: it subscribes
 * the handlers, numbers the symbols, fills the item list, loads the saved mask and fires
 * InitializeAssetImageSignal. The PlayViewerTweenSignal handler then chooses between continuing,
 * restarting or showing a menu. Progress lives in a per-image local model, whose mask holds the
 * colored item indices, and in a global entry under the current image key; the setters write both.
 * Each recorded tap schedules a delayed save that writes the models and then captures one to three
 * screenshot sizes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Briralix.Ixvatec.Signals;
using SVGImporter;
using Unity.Collections;
using UnityEngine;
using Zenject;
using ProgressImagesGlobalModel = Briralix.Ixvatec.Management.GameConfig.ProgressImagesGlobalModel;
using ProgressImagesLocalModel = Briralix.Ixvatec.Management.GameConfig.ProgressImagesLocalModel;

namespace Briralix.Ixvatec
{
    public class AssetImage : MonoBehaviour
    {
        /// <summary>
        /// Symbols that own the layer items; Initialize numbers them from 1 and appends their items
        /// to _images, and their list order decides which symbol GetNextSymbol returns.
        /// </summary>
        [SerializeField]
        protected List<LayerSymbolItem> _generateSymbols = new List<LayerSymbolItem>();
        /// <summary>
        /// Every layer item. An item's index in this list is its key in the saved mask, so the
        /// order must be the same when saving and loading; symbol items are appended after any
        /// entries already set in the inspector.
        /// </summary>
        [SerializeField]
        protected List<LayerImageItem> _images;

        [SerializeField]
        protected bool _usePhysics2D;

        [Inject]
        private readonly GameConfig _gameConfig;
        [Inject]
        private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject]
        private readonly ScreenCaptureManager _screenCaptureManager;
        [Inject]
        private readonly FileManager _fileManager;
        [Inject]
        private readonly ViewerCameraManager _viewerCameraManager;
        [Inject]
        private readonly UISymbolsPanel _symbolPanel;
        [Inject]
        private readonly ScreenshotCamera _screenshotCamera;
        [Inject]
        private readonly CoroutineManager _coroutineManager;
        [Inject]
        private readonly IAPManager _iapManager;
        [Inject]
        private readonly SignalBus _signalBus;

        private SVGRenderer[] _bordersRenderers;
        /// <summary>
        /// Set once a tap is recorded or a picture is generated; it gates screenshot capture in
        /// SaveAssetImageData and the save in OnDisable.
        /// </summary>
        private bool _isSymbolUsed;
        private bool _saved;
        /// <summary>
        /// While true, the globalProgress and imageProgress getters hand out fresh models, so the
        /// next write starts from an empty state; the first recorded tap clears it.
        /// </summary>
        private bool _restartImage;
        /// <summary>
        /// Makes CheckGlobalProgress return true at once and keeps OnUseSymbol from starting the
        /// finish page twice.
        /// </summary>
        private bool _isComplete;
        private Coroutine _updateImageCoroutine;
        /// <summary>
        /// Level time at which the current coloring session is counted from; each recorded tap adds
        /// the time since then to ColoringTime and moves it to now.
        /// </summary>
        private float _timeSession;
        private Color _borderColorLite;
        private Color _borderColorFull;
        private Material[] _bordersMaterials;
        private Color _borderColor;
        private float _globalProgressValue;
        private float _imageSize;
        /// <summary>
        /// True during a replay with saved progress; the delayed save waits on it before capturing
        /// screenshots.
        /// </summary>
        private bool _replayActive;
        /// <summary>
        /// Number of tap hide animations still running; ShowFinishPage waits until it is zero.
        /// </summary>
        private int _actionCount;
        /// <summary>
        /// Running tap and replay animations, kept so a replay can stop all of them.
        /// </summary>
        private readonly List<Coroutine> _hideImageItemCoroutines = new List<Coroutine>();

        /// <summary>
        /// Symbols with many items that fire a cheer when finished by hand; each is removed once
        /// finished, so it cheers at most once.
        /// </summary>
        private List<LayerSymbolItem> _superSymbols;

        private ProgressImagesGlobalModel.SavedImageModel _globalProgress;
        private ProgressImagesLocalModel.SavedImageModel _imageProgress;

        private string fileName;
        /// <summary>
        /// True while borders are switched to black for a capture; the replay waits until it is
        /// false.
        /// </summary>
        private bool _createdScreenshot;

        #region Properties

        public bool UsePhysics2D
        {
            get { return _usePhysics2D; }
            set { _usePhysics2D = value; }
        }

        /// <summary>
        /// Returns the global entry for the current image key, creating the dictionary when it is
        /// missing. During a restart an existing entry is replaced by a new model, and a missing
        /// entry is added. Because _restartImage is checked on every access, each read during a
        /// restart yields a new model until the flag is cleared.
        /// </summary>
        private ProgressImagesGlobalModel.SavedImageModel globalProgress
        {
            get
            {
                if (_globalProgress == null || _restartImage)
                {
                    if (_runtimeGameConfig.ProgressImagesGlobal.Images == null)
                    {
                        _runtimeGameConfig.ProgressImagesGlobal.Images = new Dictionary<string, ProgressImagesGlobalModel.SavedImageModel>();
                    }

                    if (_runtimeGameConfig.IsImageWorkedOn(RuntimeGameConfig.ImageItemKey))
                    {
                        if (_restartImage)
                        {
                            _globalProgress = new ProgressImagesGlobalModel.SavedImageModel();
                            _runtimeGameConfig.ProgressImagesGlobal.Images[RuntimeGameConfig.ImageItemKey] = _globalProgress;
                        }
                        else
                        {
                            _globalProgress = _runtimeGameConfig.ProgressImagesGlobal.Images[RuntimeGameConfig.ImageItemKey];
                        }
                    }
                    else
                    {
                        _globalProgress = new ProgressImagesGlobalModel.SavedImageModel();
                        _runtimeGameConfig.ProgressImagesGlobal.Images.Add(RuntimeGameConfig.ImageItemKey, _globalProgress);
                    }
                }

                return _globalProgress;
            }
        }

        private ProgressImagesLocalModel.SavedImageModel imageProgress
        {
            get
            {
                // Same pattern for the local model: a new one whenever none exists or a restart is
                // pending. The getters below read _imageProgress directly and never create it.
                return _imageProgress == null || _restartImage ? _imageProgress = new ProgressImagesLocalModel.SavedImageModel() : _imageProgress;
            }
        }

        /// <summary>
        /// Maps an index into _images to the tap point stored as x, y, z. The getter reads the
        /// field, while the setter goes through imageProgress.
        /// </summary>
        private Dictionary<int, float[]> Mask { get => _imageProgress.Mask; set => imageProgress.Mask = value; }

        /// <summary>
        /// Ticks of DateTime.UtcNow. Like Progress and Completed below, the setter writes both the
        /// local and the global model.
        /// </summary>
        private long Timestamp
        {
            get => _imageProgress.Timestamp;
            set
            {
                imageProgress.Timestamp = value;
                globalProgress.Timestamp = value;
            }
        }

        private float Progress
        {
            get => _imageProgress.Progress;
            set
            {
                imageProgress.Progress = value;
                globalProgress.Progress = value;
            }
        }

        private bool Completed
        {
            get => _imageProgress.Completed;
            set
            {
                imageProgress.Completed = value;
                globalProgress.Completed = value;
            }
        }

        /// <summary>
        /// Seconds of active coloring, kept in the local model only.
        /// </summary>
        private float ColoringTime { get => _imageProgress.Time; set => _imageProgress.Time = value; }

        #endregion


        #region Initialize, Start

        /// <summary>
        /// A symbol has to be added before Initialize, or it is neither numbered nor has its items
        /// collected.
        /// </summary>
        public void AddSymbol(LayerSymbolItem item)
        {
            _generateSymbols.Add(item);
        }

        public List<LayerImageItem> GetImageElements()
        {
            return _images;
        }

        public List<LayerSymbolItem> GetSymbols()
        {
            return _generateSymbols;
        }

        /// <summary>
        /// Subscribes handlers, numbers symbols, collects items and their total size, then loads
        /// saved progress or prepares a fresh start. Last, it sets up the border materials and
        /// applies the full zoom color.
        /// </summary>
        public void Initialize()
        {
            _signalBus.Subscribe<SaveDataSignal>(SaveAssetImageData);
            _signalBus.Subscribe<PlayViewerTweenSignal>(OnInitializeAssetImage);

            _signalBus.Subscribe<FindLayerImageBySymbolSignal>(OnFindLayerImageBySymbol);
            _signalBus.Subscribe<GetNextSymbolSignal>(GetNextSymbol);

            // In GenerateScreen mode only the save, tween, find and next-symbol signals are
            // handled, so taps, replays and zoom are ignored.
            if (RuntimeGameConfig.ImageColoringMode != GameEnums.ImageColoringMode.GenerateScreen)
            {
                _signalBus.Subscribe<ColoringReplayPlaySignal>(ColoringReplayPlay);
                _signalBus.Subscribe<ColoringReplayStopSignal>(ColoringReplayStop);
                _signalBus.Subscribe<UseSymbolSignal>(OnUseSymbol);
                _signalBus.Subscribe<ActionLayerImageSignal>(OnActionLayerImage);
                _signalBus.Subscribe<CameraZoomSignal>(OnZoom);
                _viewerCameraManager.onZooming += OnZoom;
            }
            
            // TextureId starts at 1: three symbols get 1, 2 and 3.
            for (var i = 0; i < _generateSymbols.Count; i++)
            {
                _generateSymbols[i].TextureId = i + 1;
            }

            for (var i = 0; i < _generateSymbols.Count; i++)
            {
                // The symbol's items are copied to an array before iterating, and each item is
                // initialized with its owning symbol.
                foreach (var image in _generateSymbols[i].GetImageItems.ToArray())
                {
                    _images.Add(image);
                    image.Initialize(_generateSymbols[i]);
                }
            }

            // Total magnitude size of all items; CheckGlobalProgress divides the size of the
            // finished items by it.
            _imageSize = _images.Sum(i => { return i.GetMagnitudeSize(); });

            fileName = RuntimeGameConfig.ImageItemKey;
            // Saved progress is loaded only outside the tutorial and in Continue or GenerateScreen
            // mode. On this branch InitializeAssetImageSignal fires only from inside the load
            // callback.
            if (!TutorialManager.Activate && RuntimeGameConfig.ImageColoringMode is GameEnums.ImageColoringMode.Continue or GameEnums.ImageColoringMode.GenerateScreen)
            {
                _runtimeGameConfig.LoadProgressImage(fileName, imageItem =>
                {
                    if (imageItem != null)
                    {
                        _imageProgress = imageItem;
                    }
                    else if (RuntimeGameConfig.ImageColoringMode == GameEnums.ImageColoringMode.GenerateScreen)
                    {
                        // With nothing saved in GenerateScreen mode, it builds a finished state.
                        // The timestamp comes from global progress when present, Completed is set,
                        // and every item index goes into the mask with an empty three-float point.
                        if (_globalProgress != null)
                        {
                            _imageProgress.Timestamp = _globalProgress.Timestamp;
                        }
                        else
                        {
                            Timestamp = DateTime.UtcNow.Ticks;
                        }
                        Completed = true;
                        for (var i = 0; i < _images.Count; i++)
                        {
                            Mask.Add(i, new float[3]);
                        }
                    }

                    // Marks each masked item as complete and fires progress for the symbols.
                    if (_imageProgress != null && Mask != null)
                    {
                        SetImageResultMask(Mask.Keys);
                    }

                    _signalBus.Fire(new InitializeAssetImageSignal(this));
                });
            }
            else
            {
                if (RuntimeGameConfig.ImageColoringMode == GameEnums.ImageColoringMode.Restart)
                {
                    AnalyticsManager.LogColoringRestarted(RuntimeGameConfig.ImageItemKey, RuntimeGameConfig.CategoryItemKey);
                }
                
                if (!TutorialManager.Activate)
                {
                    // Sort by item count, descending, and keep the first super_symbols_part share
                    // (truncated), then drop those below super_symbols_count_threshold. Example:
                    // 10 symbols with part 0.3 keeps the 3 largest; with threshold 5 and counts 8,
                    // 6 and 4, two remain. With both defaults at 0 the list is empty.
                    _superSymbols = _generateSymbols
                        .OrderByDescending(i => i.ItemsCount)
                        .Take((int)(_generateSymbols.Count * _gameConfig.GetRemoteConfigValue(GameEnums.RemoteConfigs.super_symbols_part, 0f)))
                        .Where(i => i.ItemsCount >= _gameConfig.GetRemoteConfigValue(GameEnums.RemoteConfigs.super_symbols_count_threshold, 0))
                        .ToList();
                }
                else
                {
                    // The tutorial always starts from empty progress.
                    _restartImage = true;
                }
                _signalBus.Fire(new InitializeAssetImageSignal(this));
            }

            // Borders are child SVG renderers on the Borders layer. They are drawn behind the
            // fills in white and tinted through their materials in OnZoom.
            _bordersRenderers = GetComponentsInChildren<SVGRenderer>()
                .Where(i => i.gameObject.layer == _gameConfig.GetLayer(GameEnums.Layers.Borders)).ToArray();
            if (_bordersRenderers == null) _bordersRenderers = new SVGRenderer[0];
            foreach (var item in _bordersRenderers)
            {
                item.sortingOrder = -1;
                item.color = Color.white;
            }

            // These are shared materials, so a color set in OnZoom reaches every renderer using
            // them.
            _bordersMaterials = _bordersRenderers.Select(i => i.GetComponent<MeshRenderer>().sharedMaterial).ToArray();
            _borderColorLite = _gameConfig.BorderColorLite;
            _borderColorFull = _gameConfig.BorderColorFull;

            OnZoom(1f);
        }

        /// <summary>
        /// Acts only on the non-full tween. It resets the session start, then continues, restarts,
        /// shows a menu or selects the first open symbol, depending on mode and saved progress.
        /// </summary>
        private void OnInitializeAssetImage(PlayViewerTweenSignal signal)
        {
            if (!signal.Full)
            {
                _timeSession = Time.timeSinceLevelLoad;

                if (!TutorialManager.Activate)
                {
                    if (_imageProgress != null)
                    {
                        switch (RuntimeGameConfig.ImageColoringMode)
                        {
                            case GameEnums.ImageColoringMode.Continue:
                                ContinueMenuShowResult(true);
                                // Switching to Coloring makes later tweens go to the default
                                // branch.
                                RuntimeGameConfig.ImageColoringMode = GameEnums.ImageColoringMode.Coloring;

                                break;

                            case GameEnums.ImageColoringMode.Restart:
                                ContinueMenuShowResult(false);
                                RuntimeGameConfig.ImageColoringMode = GameEnums.ImageColoringMode.Coloring;

                                break;

                            case GameEnums.ImageColoringMode.GenerateScreen:
                                ContinueMenuShowResult(true);
                                _isComplete = true;
                                _isSymbolUsed = true;
                                // Restores the saved look and marks it used, so the save captures
                                // screenshots. Finish true makes the smaller sizes resize from the
                                // high capture; the premium menu then opens once saving is done.
                                SaveAssetImageData(() => _signalBus.Fire(new ShowWinMenuSignal(GameEnums.SharingMenuStatus.PremiumImage)), true);

                                break;

                            default:
                                // Any other mode with saved progress: the recomputed progress
                                // chooses between the already-started and the complete menu.
                                var isComplete = CheckGlobalProgress();
                                if (!isComplete)
                                {
                                    _signalBus.Fire(new ShowWinMenuSignal(GameEnums.SharingMenuStatus.AlreadyStarted));
                                }
                                else
                                {
                                    _signalBus.Fire(new ShowWinMenuSignal(GameEnums.SharingMenuStatus.CompleteImage));
                                }
                                break;
                        }
                    }
                    else if (RuntimeGameConfig.ImageColoringMode == GameEnums.ImageColoringMode.Restart)
                    {
                        ContinueMenuShowResult(false);
                        RuntimeGameConfig.ImageColoringMode = GameEnums.ImageColoringMode.Coloring;
                    }
                    else
                    {
                        ActivateNextSymbol();
                    }
                }
                else
                {
                    ActivateNextSymbol();
                }
            }
        }

        /// <summary>
        /// Acts only when the signal asks to continue.
        /// </summary>
        private void ContinueMenuShowResult(ContinueColoringImageSignal signal)
        {
            if (signal.Continue)
            {
                ContinueMenuShowResult(signal.Continue);
            }
        }

        /// <summary>
        /// Continue replays a non-manual symbol use for each masked item, which rebuilds symbol
        /// progress. Restart resets the masked items and the symbols. Without a local model it only
        /// selects the next symbol.
        /// </summary>
        private void ContinueMenuShowResult(bool isContinue)
        {
            if (_imageProgress != null)
            {
                if (isContinue)   /////продолжить
                {
                    _timeSession += ColoringTime;
                    UsageSymbolsFromMask(Mask.Keys);
                    ActivateNextSymbol();
                }

                else             /////начать сначала
                {
                    CancelImageResultMask(Mask.Keys);
                    ActivateNextSymbol();
                }
            }
            else             /////активация если впервые
            {
                ActivateNextSymbol();
            }

            // After a restart the progress getters hand out new models, and the first tap
            // overwrites the global entry.
            _restartImage = !isContinue;
            _isComplete = false;
        }

        /// <summary>
        /// Only for symbols owned here. It takes the first unfinished item with the same key in
        /// _images order, and fires nothing when all of them are done.
        /// </summary>
        private void OnFindLayerImageBySymbol(FindLayerImageBySymbolSignal signal)
        {
            if (_generateSymbols.Contains(signal.SymbolItem))
            {
                var item = _images.FirstOrDefault(i => i.Key == signal.SymbolItem.Key && !i.IsComplete);

                if (item != null)
                {
                    _signalBus.Fire(new StartSearchLayerImageBySymbolSignal(signal.SymbolItem, item));
                }
            }
        }

        private void SaveAssetImageData(SaveDataSignal signal)
        {
            SaveAssetImageData(signal.Callback, signal.Finish);
        }

        /// <summary>
        /// Screenshots are taken only after a tap was recorded; otherwise the callback runs at
        /// once. OnZoom(-1) makes borders black for the capture, and the current zoom color returns
        /// once the captures are done, before the file writes finish.
        /// </summary>
        private void SaveAssetImageData(Action callback, bool finish)
        {
            if (_isSymbolUsed)
            {
                OnZoom(-1f);
                _createdScreenshot = true;
                SaveScreenshotImage(finish, () =>
                {
                    OnZoom(_viewerCameraManager.ZoomCoef);
                    _createdScreenshot = false;
                }, callback);
            }
            else
            {
                callback?.Invoke();
            }
        }

        /// <summary>
        /// The high-resolution capture comes first. If a medium copy (medium devices only) or a low
        /// copy is also needed, a coroutine takes over: finish resizes the high texture, and
        /// otherwise each size is captured again. Otherwise only the high file is saved and the
        /// texture destroyed.
        /// </summary>
        private void SaveScreenshotImage(bool finish, Action screenshotsCallback, Action callback)
        {
            DebugManager.LogFormat("SaveScreenshotImage: {0}", finish);
            var imageItem = _runtimeGameConfig.Images.GetImage(RuntimeGameConfig.ImageItemKey);
            var device = _gameConfig.GetDevicePower;

            var texture = _screenCaptureManager.OnScreenCaptureFromCamera(
                _gameConfig.GetScreenshotsResolution(GameEnums.DevicePower.HIGHT, true),
                _gameConfig.GetScreenshotsImageFormat(true), 
                _screenshotCamera.Camera); //высокое
            if (texture != null)
            {
                texture.name = imageItem.GetScreenshot(GameEnums.DevicePower.HIGHT);
                if ((imageItem.ContainsScreenshot(GameEnums.DevicePower.MEDIUM) &&
                     device == GameEnums.DevicePower.MEDIUM) ||
                    imageItem.ContainsScreenshot(GameEnums.DevicePower.LOW))
                {
                    if (finish)
                    {
                        _coroutineManager.StartCoroutine(
                            SaveFinallyScreenshotImage(texture, screenshotsCallback, callback));
                    }
                    else
                    {
                        _coroutineManager.StartCoroutine(
                            SaveProgressScreenshotImage(texture, screenshotsCallback, callback));
                    }
                }
                else
                {
                    screenshotsCallback.Invoke();
                    _fileManager.SaveScreenshot(imageItem.GetScreenshot(GameEnums.DevicePower.HIGHT), texture, true, false, _ => callback.Invoke());
                    Destroy(texture);
                }
            }
            else
            {
                // A failed capture still runs both callbacks, so callers are not left waiting.
                screenshotsCallback.Invoke();
                callback.Invoke();
            }
        }

        /// <summary>
        /// Count tracks pending file writes: it goes up before each SaveScreenshot and down in that
        /// save's callback. Example: a medium device needing both extra sizes reaches 3, and
        /// callback runs after all three report back. Borders are restored before the wait.
        /// </summary>
        private IEnumerator SaveProgressScreenshotImage(Texture2D texture, Action screenshotsCallback, Action callback)
        {
            var imageItem = _runtimeGameConfig.Images.GetImage(RuntimeGameConfig.ImageItemKey);
            var device = _gameConfig.GetDevicePower;

            var count = 0;
            count++;
            _fileManager.SaveScreenshot(imageItem.GetScreenshot(GameEnums.DevicePower.HIGHT), texture, true, false,
                _ => { count--; });
            Destroy(texture);

            if (device == GameEnums.DevicePower.MEDIUM && imageItem.ContainsScreenshot(GameEnums.DevicePower.MEDIUM))
            {
                var mediumTexture = _screenCaptureManager.OnScreenCaptureFromCamera(
                    _gameConfig.GetScreenshotsResolution(GameEnums.DevicePower.MEDIUM, true),
                    _gameConfig.GetScreenshotsImageFormat(true), _screenshotCamera.Camera); //мидл
                if (mediumTexture != null)
                {
                    mediumTexture.name = imageItem.GetScreenshot(GameEnums.DevicePower.MEDIUM);
                    count++;
                    _fileManager.SaveScreenshot(imageItem.GetScreenshot(GameEnums.DevicePower.MEDIUM), mediumTexture,
                        true, false, _ => { count--; });
                    Destroy(mediumTexture);
                }
            }

            if (imageItem.ContainsScreenshot(GameEnums.DevicePower.LOW))
            {
                var miniTexture = _screenCaptureManager.OnScreenCaptureFromCamera(
                    _gameConfig.GetScreenshotsResolution(GameEnums.DevicePower.LOW, true),
                    _gameConfig.GetScreenshotsImageFormat(true), _screenshotCamera.Camera); //мини
                if (miniTexture != null)
                {
                    miniTexture.name = imageItem.GetScreenshot(GameEnums.DevicePower.LOW);
                    // The low capture also keeps the notification copy: saved while incomplete,
                    // deleted once complete.
                    if (!imageProgress.Completed)
                    {
                        _fileManager.SaveUncompletedScreenshotForNotification(miniTexture);
                    }
                    else
                    {
                        _fileManager.DeleteUncompletedScreenshotForNotification();
                    }

                    count++;
                    _fileManager.SaveScreenshot(imageItem.GetScreenshot(GameEnums.DevicePower.LOW), miniTexture, true,
                        false, _ => { count--; });
                    Destroy(miniTexture);
                }
            }

            screenshotsCallback.Invoke();
            yield return new WaitUntil(() => count == 0);
            callback.Invoke();
        }

        /// <summary>
        /// Builds the smaller sizes by bicubic resizing of the high texture's raw pixels on a
        /// worker task, instead of capturing again. The raw data is a view into the texture, so the
        /// texture is destroyed only after all waits.
        /// </summary>
        private IEnumerator SaveFinallyScreenshotImage(Texture2D texture, Action screenshotsCallback, Action callback)
        {
            var imageItem = _runtimeGameConfig.Images.GetImage(RuntimeGameConfig.ImageItemKey);
            var device = _gameConfig.GetDevicePower;

            var count = 0;
            var inSize = new[] { texture.width, texture.height };
            count++;
            _fileManager.SaveScreenshot(imageItem.GetScreenshot(GameEnums.DevicePower.HIGHT), texture, true, false, _ => { count--; });

            if (device == GameEnums.DevicePower.MEDIUM && imageItem.ContainsScreenshot(GameEnums.DevicePower.MEDIUM))
            {
                var size = _gameConfig.GetScreenshotsResolution(GameEnums.DevicePower.MEDIUM, true);
                var data = texture.GetRawTextureData<int>();
                byte[] mediumTexture = null;
                var task = Task.Factory.StartNew(() =>
                {
                    mediumTexture = TextureScalerPlugin.ResizeTextureBytes(data, inSize[0], inSize[1], size[0], size[1], TextureScalerPlugin.ImageFilterMode.BiCubic, 0.9f);
                });
                // Polls each frame. If the task faults, the byte array stays null and that size is
                // skipped.
                yield return new WaitUntil(() => task.IsCompleted || task.IsFaulted);
                if (mediumTexture != null)
                {
                    count++;
                    _fileManager.SaveScreenshot(imageItem.GetScreenshot(GameEnums.DevicePower.MEDIUM), ref mediumTexture, size[0], size[1], true, false, _ => { count--; });
                }
            }

            if (imageItem.ContainsScreenshot(GameEnums.DevicePower.LOW))
            {
                var size = _gameConfig.GetScreenshotsResolution(GameEnums.DevicePower.LOW, true);
                var data = texture.GetRawTextureData<int>();
                byte[] miniTexture = null;
                var task = Task.Factory.StartNew(() =>
                {
                    miniTexture = TextureScalerPlugin.ResizeTextureBytes(data, inSize[0], inSize[1], size[0], size[1], TextureScalerPlugin.ImageFilterMode.BiCubic, 0.9f);
                });
                yield return new WaitUntil(() => task.IsCompleted || task.IsFaulted);
                if (miniTexture != null)
                {
                    // When complete, the notification copy is deleted before saving. When
                    // incomplete, it is written from the same bytes after the low file reports
                    // back and before count drops.
                    if (imageProgress.Completed)
                    {
                        _fileManager.DeleteUncompletedScreenshotForNotification();
                    }

                    count++;
                    _fileManager.SaveScreenshot(imageItem.GetScreenshot(GameEnums.DevicePower.LOW), ref miniTexture, size[0], size[1], true, false, _ =>
                    {
                        if (!imageProgress.Completed)
                        {
                            _fileManager.SaveUncompletedScreenshotForNotification(ref miniTexture, size[0], size[1]);
                        }

                        count--;
                    });
                }
            }

            screenshotsCallback.Invoke();
            yield return new WaitUntil(() => count == 0);
            if (texture != null) Destroy(texture);
            callback.Invoke();
        }

        #endregion


        #region Actions

        private void OnActionLayerImage(ActionLayerImageSignal signal)
        {
            OnActionLayerImage(signal.ImageItem, signal.ClickPosition, signal.Delay);
        }

        /// <summary>
        /// Starts the hide animation with the given delay; its callback lowers _actionCount. The
        /// coroutine is tracked so a replay can stop it, and recording the tap runs separately at
        /// end of frame.
        /// </summary>
        private void OnActionLayerImage(LayerImageItem image, Vector3 clickPoint, float delay)
        {
            _actionCount++;
            _hideImageItemCoroutines.Add(_coroutineManager.StartCoroutine(image.HideImageItemCoroutine(clickPoint, true, delay, () => _actionCount--)));

            _coroutineManager.StartCoroutine(OnActionLayerImageCoroutine(image, clickPoint));
        }
        
        /// <summary>
        /// Records at most one tap per item, keyed by its index in _images. It records when a
        /// restart is pending, no local model exists, or the index is new. The Timestamp setter
        /// runs first so that during a restart it creates the fresh models before _restartImage is
        /// cleared, and Mask.Add writes into them.
        /// </summary>
        private IEnumerator OnActionLayerImageCoroutine(LayerImageItem image, Vector3 clickPoint)
        {
            yield return new WaitForEndOfFrame();
            var ClickId = _images.IndexOf(image);
            if (_restartImage || _imageProgress == null || !Mask.ContainsKey(ClickId))
            {
                Timestamp = DateTime.UtcNow.Ticks;
                _restartImage = false;
                Mask.Add(ClickId, new[] { clickPoint.x, clickPoint.y, clickPoint.z });
                ColoringTime += Time.timeSinceLevelLoad - _timeSession;
                _timeSession = Time.timeSinceLevelLoad;

                _isSymbolUsed = true;
                // Schedules the save after delay_time_save_image_progress seconds.
                RealtimeSaveData(_gameConfig.GetRemoteConfigValue(GameEnums.RemoteConfigs.delay_time_save_image_progress, 0f));
            }
        }

        private void StopRealtimeSaveData()
        {
            if (_updateImageCoroutine != null)
            {
                _coroutineManager.StopCoroutine(_updateImageCoroutine);
                _updateImageCoroutine = null;
            }
        }

        /// <summary>
        /// Keeps one pending save at a time, so taps during the delay fold into it. With a 2 second
        /// delay and taps at 0 and 1 seconds, there is one save at 2 seconds.
        /// </summary>
        private void RealtimeSaveData(float timeout)
        {
            if (_updateImageCoroutine == null)
            {
                _updateImageCoroutine = _coroutineManager.StartCoroutine(RealtimeSaveDataCoroutine(timeout));
            }
        }

        /// <summary>
        /// Writes local progress, user data and global progress, then waits for any replay to end
        /// before capturing screenshots. The handle is cleared last, so the next tap can schedule a
        /// new save.
        /// </summary>
        private IEnumerator RealtimeSaveDataCoroutine(float timeout)
        {
            if (timeout > 0)
            {
                yield return new WaitForSeconds(timeout);
            }

            if (_imageProgress != null)
            {
                _runtimeGameConfig.SaveProgressImage(fileName, imageProgress);
            }

            _runtimeGameConfig.SaveUserData();
            _runtimeGameConfig.SaveProgressImages();

            yield return new WaitUntil(() => !_replayActive);
            SaveAssetImageData(() => { }, false);
            _updateImageCoroutine = null;
        }

        #endregion


        #region Symbols

        /// <summary>
        /// With saved progress it stops running animations and sets the replay flag that holds back
        /// saves. Without it, the items are still reset and the finish signal still fires.
        /// </summary>
        private void ColoringReplayPlay()
        {
            if (_imageProgress != null)
            {
                ColoringReplayStopCoroutines();

                _replayActive = true;
                _hideImageItemCoroutines.Add(_coroutineManager.StartCoroutine(ColoringReplayPlayCoroutine(Mask)));
            }
            else
            {
                _hideImageItemCoroutines.Add(_coroutineManager.StartCoroutine(ColoringReplayPlayCoroutine(null)));
            }
        }

        /// <summary>
        /// Waits for any border capture to end, resets all items, then after half a second hides
        /// the masked items in mask order. Delays are spread over 2 seconds: 4 entries start at 0,
        /// 0.5, 1 and 1.5. Entries with an out-of-range index or under two coordinates are skipped
        /// and take no slot.
        /// </summary>
        private IEnumerator ColoringReplayPlayCoroutine(Dictionary<int, float[]> mask)
        {
            yield return new WaitWhile(() => _createdScreenshot);
            foreach (var image in _images)
            {
                image.ReInitialize(true);
            }

            yield return new WaitForSeconds(0.5f);
            if (mask != null)
            {
                var i = 0;
                // With an empty mask this is float infinity, but the loop does not run.
                var timeBetweenClick = 2f / mask.Count;

                foreach (var item in mask)
                {
                    if (item.Key < _images.Count && item.Value.Length > 1)
                    {
                        _hideImageItemCoroutines.Add(_coroutineManager.StartCoroutine(_images[item.Key].HideImageItemCoroutine(new Vector2(item.Value[0], item.Value[1]), false, timeBetweenClick * i++)));
                    }
                }
            }

            // After three seconds the real state is restored and listeners are told the replay is
            // over.
            yield return new WaitForSeconds(3);
            ResetImagesAfterColoringReplay();
            _signalBus.Fire<ColoringReplayFinishSignal>();
        }

        private void ColoringReplayStop()
        {
            ColoringReplayStopCoroutines();
            ResetImagesAfterColoringReplay();
        }

        /// <summary>
        /// _actionCount is zeroed because stopped animations never run the callback that lowers it.
        /// </summary>
        private void ColoringReplayStopCoroutines()
        {
            foreach (var hideImageItemCoroutine in _hideImageItemCoroutines)
            {
                _coroutineManager.StopCoroutine(hideImageItemCoroutine);
            }
            _hideImageItemCoroutines.Clear();
            _actionCount = 0;
        }

        /// <summary>
        /// After a replay: on a pending restart all items are reset; otherwise masked items are
        /// shown done and the rest reset. Without a local model and no restart, nothing changes.
        /// </summary>
        private void ResetImagesAfterColoringReplay()
        {
            _replayActive = false;
            if (_restartImage)
            {
                foreach (var image in _images)
                {
                    image.IsComplete = false;
                    image.ReInitialize();
                }
            }
            else
            {
                if (_imageProgress != null)
                {
                    for (var i = 0; i < _images.Count; i++)
                    {
                        var image = _images[i];
                        if (Mask.ContainsKey(i))
                        {
                            image.ItemComplete(false);
                            image.SetSvgLayers(true);
                        }
                        else
                        {
                            image.IsComplete = false;
                            image.ReInitialize();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles only symbols with items. Every use recomputes picture progress; a finished
        /// symbol (progress at least 1) can start the finish page once. Otherwise a manual finish
        /// may auto-select the next symbol and cheer, while a restored, non-manual one fires its
        /// progress and is marked complete here.
        /// </summary>
        private void OnUseSymbol(UseSymbolSignal signal)
        {
            if (signal.SymbolItem.HasItems)
            {
                var newProgressFillAmount = signal.SymbolItem.Progress;
                var isComplete = CheckGlobalProgress();

                if (newProgressFillAmount >= 1)
                {
                    if (!_isComplete)
                    {
                        if (isComplete)
                        {
                            _isComplete = true;
                            _coroutineManager.StartCoroutine(ShowFinishPage());
                        }
                        else
                        {
                            if (signal.Manual)
                            {
                                if (_gameConfig.GetRemoteConfigBooleanValue(GameEnums.RemoteConfigs.auto_select_next_symbol, false))
                                {
                                    ActivateNextSymbol(signal.SymbolItem);
                                }
                                if (_superSymbols != null && _superSymbols.Contains(signal.SymbolItem))
                                {
                                    _signalBus.Fire<OnCheerSignal>();
                                }
                            }
                            else
                            {
                                _signalBus.Fire(new ProgressSymbolSignal(signal.SymbolItem, newProgressFillAmount, signal.Manual));
                                signal.SymbolItem.IsComplete = true;
                            }

                            if (_superSymbols != null && _superSymbols.Contains(signal.SymbolItem))
                            {
                                _superSymbols.Remove(signal.SymbolItem);
                            }
                        }
                    }
                }

                // Manual uses always report their progress, finished or not.
                if (signal.Manual)
                {
                    _signalBus.Fire(new ProgressSymbolSignal(signal.SymbolItem, newProgressFillAmount, signal.Manual));
                }
            }
        }

        private void ActivateNextSymbol(LayerSymbolItem symbol = null)
        {
            var nextSymbol = GetNextSymbol(symbol);
            if (nextSymbol != null)
            {
                _signalBus.Fire(new SetSymbolSignal(nextSymbol, callback => { AdvancedMethods.SafeInvoke(callback); }));
            }
        }

        private void GetNextSymbol(GetNextSymbolSignal signal)
        {
            signal.Callback(GetNextSymbol());
        }

        /// <summary>
        /// Without an argument it returns the first unfinished symbol. With one, it marks that
        /// symbol complete and returns the next one from the list built before marking, wrapping
        /// around. Unfinished A, B, C with symbol C gives (2 + 1) % 3 = 0, so A. A lone unfinished
        /// symbol returns itself; no match returns null.
        /// </summary>
        private LayerSymbolItem GetNextSymbol(LayerSymbolItem symbol = null)
        {
            var notCompletedSymbols = _generateSymbols.Where(i => !i.IsComplete).ToList();
            if (symbol == null)
            {
                if (notCompletedSymbols.Any())
                {
                    return notCompletedSymbols.First();
                }
            }
            else
            {
                if (notCompletedSymbols.Contains(symbol))
                {
                    symbol.IsComplete = true;
                    var index = notCompletedSymbols.IndexOf(symbol);
                    return notCompletedSymbols[(index + 1) % notCompletedSymbols.Count];
                }
            }

            return null;
        }

        #endregion


        #region Coloring Complete

        /// <summary>
        /// Waits for tap animations to finish, then sets Completed. Analytics (outside the
        /// tutorial) gets whether this would finish all images, that is count + 1 &gt;= total.
        /// </summary>
        private IEnumerator ShowFinishPage()
        {
            Debug.LogWarning("ShowFinishPage");
            yield return new WaitUntil(() => _actionCount == 0);
            Completed = true;

            if (!TutorialManager.Activate)
            {
                AnalyticsManager.LogColoringComplete(RuntimeGameConfig.ImageItemKey, ColoringTime, _runtimeGameConfig.CompletedImages.Count + 1 >= _runtimeGameConfig.Images.Images.Count, RuntimeGameConfig.ViewerSource, RuntimeGameConfig.CategoryItemKey);
            }

            if (!_runtimeGameConfig.CompletedImages.ContainsKey(RuntimeGameConfig.ImageItemKey))
            {
                // Only the first completion of an image is dated and counted.
                _runtimeGameConfig.CompletedImages.Add(RuntimeGameConfig.ImageItemKey, DateTime.UtcNow);

                if (!_iapManager.HasSubscription() && _gameConfig.CompleteImagesForUnlockMusic > 0)
                {
                    DebugManager.LogFormat("Check unlocked music -> CompletedImages = {0} / CompleteImagesForUnlockMusic = {1}", _runtimeGameConfig.CompletedImages.Count, _gameConfig.CompleteImagesForUnlockMusic);
                    // Without a subscription, every Nth distinct completion goes through the music
                    // unlock, whose callback shows the win menu in place of CompleteImage. With N
                    // = 3, the third completion gives 3 % 3 == 0.
                    if (_runtimeGameConfig.CompletedImages.Count % _gameConfig.CompleteImagesForUnlockMusic == 0)
                    {
                        _signalBus.Fire(new UnlockMusicSignal(() =>
                        {
                            AudioManager.PlayOneShot(GameEnums.Sounds.Win);
                            _signalBus.Fire<PlayResultSignal>();
                            _signalBus.Fire(new ShowWinMenuSignal(GameEnums.SharingMenuStatus.FinishColoring));
                        }));
                        _runtimeGameConfig.SaveUserData();
                        yield break;
                    }
                }
            }

            _runtimeGameConfig.SaveUserData();
            CompleteImage();
        }

        private void CompleteImage()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.Win);

            // Cancels any delayed save and starts one with no delay, so the finished state and
            // screenshots are written at once.
            StopRealtimeSaveData();
            RealtimeSaveData(0f);

            _signalBus.Fire(new ShowWinMenuSignal(GameEnums.SharingMenuStatus.FinishColoring));
            _signalBus.Fire<PlayResultSignal>();
        }

        /// <summary>
        /// Computes two measures: the share of finished items, which is stored as Progress and
        /// fired, and the size-weighted share, which is fired. Four items of sizes 1, 1, 1, 5 with
        /// the first three done give 0.75 and 3/8 = 0.375. It returns true and fires
        /// CompleteImageSignal when every item is done.
        /// </summary>
        public bool CheckGlobalProgress()
        {
            if (_isComplete)
            {
                return true;
            }

            _globalProgressValue = (float)_images.Count(i => i.IsComplete) / _images.Count;
            Progress = _globalProgressValue;
            _signalBus.Fire(new ProgressImageItemsSignal(_globalProgressValue));
            var progressSize = _images.FindAll(i => i.IsComplete).Sum(i => i.GetMagnitudeSize()) / _imageSize;
            _signalBus.Fire(new ProgressImageSignal(progressSize));

            if (_globalProgressValue >= 1)
            {
                _signalBus.Fire<CompleteImageSignal>();
                return true;
            }

            return false;
        }

        #endregion


        #region Image Result

        /// <summary>
        /// Applies the finished look to each masked item.
        /// </summary>
        private void SetImageResultMask(ICollection<int> mask)
        {
            UseImageResultMask(mask, image =>
            {
                image.IsComplete = true;
                image.ItemComplete(true);
                image.SetSvgLayers(true);
            });
        }

        /// <summary>
        /// Resets the masked items. If a symbol had been used, every symbol is reopened and the
        /// panel refilled.
        /// </summary>
        private void CancelImageResultMask(ICollection<int> mask)
        {
            UseImageResultMask(mask, image =>
            {
                image.IsComplete = false;
                image.ReInitialize();
            });
            if (_isSymbolUsed)
            {
                _isSymbolUsed = false;
                foreach (var symbol in _generateSymbols)
                {
                    symbol.IsComplete = false;
                }

                _symbolPanel.SetSymbols(_generateSymbols);
            }
        }

        private void UsageSymbolsFromMask(ICollection<int> mask)
        {
            // Fires a non-manual use of the owning symbol (first with the same key) for each
            // masked item.
            UseImageResultMask(mask, image => { _signalBus.Fire(new UseSymbolSignal(_generateSymbols.First(s => s.Key == image.Key), false)); });
        }

        /// <summary>
        /// Runs the callback on items whose index is in the mask. Keys are gathered from all items,
        /// so progress then fires for every symbol with at least one item, not only the masked
        /// ones.
        /// </summary>
        private void UseImageResultMask(ICollection<int> mask, Action<LayerImageItem> callback)
        {
            var symbols = new List<string>();
            for (var i = 0; i < _images.Count; i++)
            {
                if (mask.Contains(i))
                {
                    callback(_images[i]);
                }

                if (!symbols.Contains(_images[i].Key))
                {
                    symbols.Add(_images[i].Key);
                }
            }

            foreach (var symbolItem in _generateSymbols.Where(i => symbols.Contains(i.Key)))
            {
                _signalBus.Fire(new ProgressSymbolSignal(symbolItem, symbolItem.Progress));
            }
        }

        #endregion


        #region Zoom Logic

        private void OnZoom(CameraZoomSignal signal)
        {
            OnZoom(signal.ZoomCoef);
        }

        /// <summary>
        /// A factor from 0 to 1 blends the lite border color into the full one (0.5 is halfway);
        /// Color.Lerp clamps values above 1. Any negative factor gives black, which captures use.
        /// </summary>
        private void OnZoom(float factor)
        {
            _borderColor = factor >= 0 ? Color.Lerp(_borderColorLite, _borderColorFull, factor) : Color.black;

            foreach (var item in _bordersMaterials)
            {
                item.SetColor("_Color", _borderColor);
            }
        }

        #endregion

        /// <summary>
        /// Writes local progress if a tap was recorded. It goes through imageProgress, which yields
        /// a new model when none exists or a restart is pending.
        /// </summary>
        public void OnDisable()
        {
            if (_isSymbolUsed)
            {
                _runtimeGameConfig.SaveProgressImage(fileName, imageProgress);
            }
        }
    }
}
