/*
 * Drives one colourable region of a picture: its number label, a tinted background shown while its
 * symbol is selected, the reveal animation when it is filled, and its collider. The first instance
 * to wake becomes a shared hub. It hides its own object and holds the signal subscriptions, the
 * symbol-to-items index, the pooled reveal materials and the per-symbol number materials. Later
 * instances reach injected services through static properties that read the hub's fields. Each
 * item must be registered through Initialize before symbol signals arrive. A SetSymbolSignal
 * reaches the hub, which forwards it to the items of the previously active symbol and of the new
 * one, then starts a background hint pulse.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Briralix.Ixvatec
{
    public class LayerImageItem : MonoBehaviour
    {
        [SerializeField]
        private MeshRenderer _meshRenderer;
        [SerializeField]
        private MeshFilter _meshFilter;
        [SerializeField]
        private Collider _colliderMeshFilter;
        [SerializeField]
        private Collider2D _collider2D;
        [SerializeField]
        private MeshRenderer _imageMeshRenderer;
        [SerializeField]
        private MeshRenderer _numberRenderer;        
        [SerializeField]
        private MeshRenderer _backgroundRenderer;       

        //zenject inject
        [Inject] private readonly GameConfig gameConfig;
        [Inject] private readonly RuntimeGameConfig runtimeGameConfig;
        [Inject] private readonly CoroutineManager coroutineManager;
        [Inject] private readonly SignalBus signalBus;

        /// <summary>
        /// The hub instance. It is set only by the first Awake and is never cleared, so every later
        /// item depends on it for config, coroutines and shared collections.
        /// </summary>
        private static LayerImageItem _instance;
        /// <summary>
        /// These static accessors dereference the hub, so any item that calls them before a hub has
        /// woken gets a null reference.
        /// </summary>
        private static GameConfig _gameConfig => _instance.gameConfig;
        private static RuntimeGameConfig _runtimeGameConfig => _instance.runtimeGameConfig;
        private static CoroutineManager _coroutineManager => _instance.coroutineManager;
        private static SignalBus _signalBus => _instance.signalBus;
        
        public static LayerImageItem Instance => _instance;
        
        public bool IsComplete { get; set; } = false;
        private bool _isActive = false;
        private float _currentZoom = 0f;

        private Material _hintMaterials;
        private Material _createHiddenMaterial;
        /// <summary>
        /// A pooled reveal material for this item. The getter takes one from the hub's pool or
        /// clones the config material when the pool is empty. Setting it to null returns the
        /// current material to the pool, without adding duplicates.
        /// </summary>
        private Material createHiddenMaterial
        {
            get
            {
                if (_createHiddenMaterial != null) return _createHiddenMaterial;
                
                if (_instance._createHiddenMaterials.Any())
                {
                    _createHiddenMaterial = _instance._createHiddenMaterials.ElementAt(0);
                    _instance._createHiddenMaterials.RemoveAt(0);
                }
                else _createHiddenMaterial = new Material(_gameConfig.HiddingEffectMaterial);
                
                return _createHiddenMaterial;
            }
            set
            {
                if (value == null && _createHiddenMaterial != null && !_instance._createHiddenMaterials.Contains(_createHiddenMaterial)) 
                    _instance._createHiddenMaterials.Add(_createHiddenMaterial);
                
                _createHiddenMaterial = value;
            } 
        }

        private Mesh _coloredMesh;
        private Mesh _numberMesh;

        private Mesh _backgroundMesh;

        private bool _otherAction;
        private Vector3 _meshSize = Vector3.one;
        private float _meshMagnitudeSize = 1f;
        private Color _hintColor;
        private Coroutine _hintCoroutine;

        private LayerSymbolItem _symbolItem;
        private bool _selected;

        /// <summary>
        /// A number material shared by all items of the same symbol and stored on the hub. The
        /// setter only adds when the symbol has no entry yet, so an existing material is never
        /// replaced. It reads as null when there is no hub or no symbol.
        /// </summary>
        private Material _createNumberMaterial
        {
            get
            {                
                if (_instance != null && _symbolItem != null && _instance._numbersMaterials.ContainsKey(_symbolItem)) return _instance._numbersMaterials[_symbolItem];
                return null;
            } 
            set
            {
                if (_instance != null && _symbolItem != null && !_instance._numbersMaterials.ContainsKey(_symbolItem)) _instance._numbersMaterials.Add(_symbolItem, value);
            } 
        }
        private readonly Dictionary<LayerSymbolItem, Material> _numbersMaterials = new Dictionary<LayerSymbolItem, Material>();
        
        private readonly List<Material> _createHiddenMaterials = new List<Material>();
        /// <summary>
        /// A reusable vertex colour buffer. Its length is fixed by the vertex count of the first
        /// mesh coloured by this item.
        /// </summary>
        private List<Color> _newMeshColors;
        
        private Color _lastColor = Color.white;
        private float _lastNumberOpacity = 1f;
        private Coroutine _changeNumberOpacityCoroutine;

        private readonly Dictionary<LayerSymbolItem, List<LayerImageItem>> _itemsDictionary = new Dictionary<LayerSymbolItem, List<LayerImageItem>>(); //for optimize
        public LayerSymbolItem Symbol => _symbolItem;
        public string Key => _symbolItem.Key;
        
        public Mesh GetMesh => _meshFilter.sharedMesh;
        
        private Color _newNumberColor = Color.white;
        private LayerSymbolItem _activateSymbol;
        
        public Vector3 GetSize()
        {
            return _meshSize;
        }

        public float GetMagnitudeSize()
        {
            return _meshMagnitudeSize;
        }
        
        public Vector3 GetCenter()
        {
            return transform.position;
        }

        /// <summary>
        /// Only the first item to wake does this setup. Later instances skip it and act as ordinary
        /// regions.
        /// </summary>
        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
                // The hub object is deactivated, so the hub is never drawn itself. It stays alive
                // as shared state and as the signal receiver.
                gameObject.SetActive(false);

                _hintColor = _gameConfig.NumberHintColor;
                
                // Resetting the shared background and number colours to white clears any tint a
                // previous session left on these shared assets.
                _gameConfig.BackgroundMaterial.SetColor("_Color", Color.white);
                _gameConfig.NumbersMaterial.SetColor("_Color", Color.white);

                _signalBus.Subscribe<SetSymbolSignal>(OnSetSymbol);
                _signalBus.Subscribe<OtherActionSignal>(OnOtherAction);
            }
        }

        /// <summary>
        /// Registers this item under its symbol in the hub's index, which OnSetSymbol uses to reach
        /// all regions of a symbol. Calling it twice for the same item adds the item to the list
        /// twice.
        /// </summary>
        public void Initialize(LayerSymbolItem symbol)
        {
            if (_instance._itemsDictionary.ContainsKey(symbol))
            {
                _instance._itemsDictionary[symbol].Add(this);
            }
            else
            {
                _instance._itemsDictionary.Add(symbol, new List<LayerImageItem> { this });
            }
            
            _symbolItem = symbol;
            ReInitialize();
        }

        /// <summary>
        /// Resets the region's visual state. The collider is enabled only for an unfinished item
        /// outside replay, and the finished image shows only for a completed item outside replay.
        /// For unfinished items, the background and number objects are wired up once (tracked by
        /// their mesh fields being null). The background stays hidden until selected, and the
        /// number is shown at full opacity.
        /// </summary>
        public void ReInitialize(bool forReplay = false)
        {
            // Clears the main renderer's materials, so the region itself draws nothing until a
            // material is assigned on completion.
            _meshRenderer.materials = new Material[0];
            _meshSize = _meshFilter.sharedMesh.bounds.size;
            _meshMagnitudeSize = _meshSize.magnitude;

            SetColliderStatus(!forReplay && !IsComplete);
            _meshRenderer.enabled = false;
            if (_imageMeshRenderer != null)
            {
                _imageMeshRenderer.enabled = !forReplay && IsComplete;                                
            }
            
            if (!IsComplete && !forReplay)
            {             
                if (_backgroundRenderer != null)
                {
                    if (_backgroundMesh == null)
                    {
                        _backgroundMesh = _backgroundRenderer.GetComponent<MeshFilter>().sharedMesh;
                        _backgroundRenderer.sharedMaterial = _gameConfig.BackgroundMaterial;
                        _backgroundRenderer.gameObject.SetActive(true);
                        // Bakes the symbol colour into the background mesh's vertex colours. The
                        // shared background material is then only multiplied by a tint, which the
                        // hint pulse animates.
                        SetMeshColor(_backgroundMesh, _symbolItem.Color);
                    }

                    _backgroundRenderer.enabled = false;
                }
                
                if (_numberRenderer != null)
                {
                    if (_numberMesh == null)
                    {
                        _numberMesh = _numberRenderer.GetComponent<MeshFilter>().sharedMesh;
                        _numberRenderer.sharedMaterial = _gameConfig.NumbersMaterial;
                        _numberRenderer.gameObject.SetActive(true);
                    }
                        
                    _numberRenderer.enabled = true;                    
                    SetNumberOpacity(1f);
                }
                
            }
        }

        /// <summary>
        /// Overwrites every vertex colour with one colour. For example, a 120-vertex mesh gets a
        /// list of 120 copies of that colour.
        /// </summary>
        private void SetMeshColor(Mesh mesh, Color color)
        {
            
            if (_newMeshColors == null)
            {
                _newMeshColors = Enumerable.Repeat(color, mesh.vertexCount).ToList();
            }
            else
            {
                _newMeshColors = Enumerable.Repeat(color, _newMeshColors.Count).ToList();
            }
            
            mesh.SetColors(_newMeshColors);
        }

        /// <summary>
        /// Does nothing unless IsComplete is already true. It then shows the finished image, hides
        /// the background and number, and turns off input. The image layer is switched on only when
        /// changeLayer is true.
        /// </summary>
        public void ItemComplete(bool changeLayer)
        {
            if (IsComplete)
            {
                InitializeCompleteImage();
                _meshRenderer.enabled = true;
                SetColliderStatus(false);

                _backgroundRenderer.sharedMaterial = _gameConfig.BackgroundMaterial;
                SetMaterial(_gameConfig.ImageMaterial);
                _backgroundRenderer.enabled = false;
                _numberRenderer.enabled = false;                
                if (changeLayer) SetSvgLayers(true);
            }
        }

        /// <summary>
        /// _coloredMesh becomes the background mesh on the first call and the region's own mesh on
        /// later calls. The image renderer is cloned from the main renderer only once and placed on
        /// the Image layer.
        /// </summary>
        private void InitializeCompleteImage()
        {
            if (_coloredMesh == null)
            {
                _coloredMesh = _backgroundMesh;
            }
            else
            {
                _coloredMesh = _meshFilter.sharedMesh;
            }
            
            if (_imageMeshRenderer == null)
            {
                _imageMeshRenderer = Instantiate(_meshRenderer, _meshRenderer.transform.parent);
                _imageMeshRenderer.gameObject.layer = _gameConfig.GetLayer(GameEnums.Layers.Image);                
                _imageMeshRenderer.sharedMaterial = _gameConfig.ImageMaterial;
            }
            
            _imageMeshRenderer.enabled = true;
        }
        
        public void SetSvgLayers(bool complete)
        {
            if (_imageMeshRenderer != null)
            {                
                _imageMeshRenderer.enabled = complete;
            }
        }

        /// <summary>
        /// A null material clears all materials instead of assigning null, which leaves the
        /// renderer drawing nothing.
        /// </summary>
        public void SetMaterial(Material material)
        {
            if (material != null) _meshRenderer.sharedMaterial = material;
            else _meshRenderer.sharedMaterials = new Material[0];
        }
        
        private void OnSetSymbol(SetSymbolSignal signal)
        {
            OnSetSymbol(signal.SymbolItem);
        }
        
        /// <summary>
        /// This method runs in two roles. On the hub it dispatches to the registered items. On an
        /// item it selects or deselects that region.
        /// </summary>
        private void OnSetSymbol(LayerSymbolItem symbolItem)
        {            
            if (_instance == this)
            {                                
                if (_itemsDictionary.Any())
                {
                    // The items of the previously active symbol are notified first. A null or
                    // auto-select symbol makes them deselect, while any other symbol leaves them
                    // selected.
                    if (_activateSymbol != null && _itemsDictionary.ContainsKey(_activateSymbol))
                    {
                        _itemsDictionary[_activateSymbol].ForEach(i =>
                        {
                            i.OnSetSymbol(symbolItem);
                        });
                    }
                    // Only a null or auto-select symbol changes the active symbol, stops the
                    // running hint and starts a new one. Other symbols only reach the old symbol's
                    // items.
                    if (symbolItem == null || symbolItem.AutoSelect)
                    {
                        StopHintCoroutine();
                        if (_activateSymbol != symbolItem)
                        {
                            _activateSymbol = symbolItem;
                        }
                        if (_activateSymbol != null && _itemsDictionary.ContainsKey(_activateSymbol))
                        {
                            _itemsDictionary[_activateSymbol].ForEach(i =>
                            {
                                i.OnSetSymbol(symbolItem);
                            });
                            
                            // Outside the tutorial, the pulse runs only when hints are enabled,
                            // using the configured count and delay. In the tutorial it starts at
                            // once with count 0, which fades to the hint colour and stays there.
                            if (!TutorialManager.Activate)
                            {
                                if (_runtimeGameConfig.Settings.HintsEnable)
                                    _hintCoroutine = _coroutineManager.StartCoroutine(
                                        HintPulseCoroutine(_gameConfig.GetHighlightPulseCount,
                                            2f, _gameConfig.GetHighlightDelay));
                            }
                            else
                            {
                                _hintCoroutine =
                                    _coroutineManager.StartCoroutine(HintPulseCoroutine(0, 2f, 0f));
                            }
                        }
                    }
                }
            }
            else if (!IsComplete && _symbolItem != null)
            {
                if (symbolItem != _symbolItem)
                {
                    // A different symbol deselects this region only when it is null or
                    // auto-select. Deselecting restores the shared number material, so the region
                    // follows global opacity changes again.
                    if (_selected && (symbolItem == null || symbolItem.AutoSelect))
                    {
                        _selected = false;
                        _backgroundRenderer.enabled = false;
                        _lastColor = Color.white;
                        _numberRenderer.sharedMaterial = _gameConfig.NumbersMaterial;
                        return;
                    }
                }
                else
                {
                    // Selecting the region shows its background and switches its number to the
                    // per-symbol material, which is created on first use. That material keeps its
                    // colour apart from the shared one.
                    _backgroundRenderer.enabled = true;
                    if (!_selected)
                    {
                        if (_createNumberMaterial == null)
                        {
                            _createNumberMaterial = new Material(_gameConfig.NumbersMaterial);
                        }

                        _numberRenderer.sharedMaterial = _createNumberMaterial;
                        _selected = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Sets the number opacity immediately, cancelling any running fade so the fade cannot
        /// overwrite the new value. Completed items ignore the call.
        /// </summary>
        public void SetNumberOpacity(float value)
        {
            if (!IsComplete)
            {
                if (_changeNumberOpacityCoroutine != null)
                {
                    _coroutineManager.StopCoroutine(_changeNumberOpacityCoroutine);
                    _changeNumberOpacityCoroutine = null;
                }
                
                _lastNumberOpacity = value;
                SetNumberMeshOpacity(value);
            }
        }

        /// <summary>
        /// Maps opacity to a grey level from black to white. For example, 0.5 gives (0.5, 0.5,
        /// 0.5). Any value above the config threshold snaps to pure white. The hub writes to the
        /// shared number material, which affects every unselected region, while an item writes to
        /// its per-symbol material. The global flag is passed only when the fade runs on the hub,
        /// and it skips the write when the hub is selected or complete.
        /// </summary>
        private void SetNumberMeshOpacity(float value, bool global = false)
        {
            if (global)
            {
                if (_selected || IsComplete) return;
            }
            
            _newNumberColor = Color.Lerp(Color.black, Color.white, value);
            if (value > _gameConfig.NumbersOpacityWhite) _newNumberColor = Color.white;

            if (_instance != this)
            {
                if (_numberMesh != null && _numberRenderer != null)
                {
                    SetNumberMeshColor(_newNumberColor, true);
                }
            }
            else _gameConfig.NumbersMaterial.SetColor("_Color", _newNumberColor);
        }

        /// <summary>
        /// With force set, the colour is written even for selected or completed items.
        /// </summary>
        private void SetNumberMeshColor(Color color, bool force)
        {
            if (_selected || IsComplete)
            {                
                if (!force) return;
            }
            
            if (_createNumberMaterial != null)
            {
                _createNumberMaterial.SetColor("_Color", color);
            }
        }
        
        /// <summary>
        /// Starts a fade from the last opacity to the target at one unit per second, replacing any
        /// fade already running. It is skipped for completed items or when no coroutine manager is
        /// available.
        /// </summary>
        public void ChangeNumberOpacity(float value)
        {
            if (!IsComplete && _coroutineManager != null)
            {                
                if (_changeNumberOpacityCoroutine != null) _coroutineManager.StopCoroutine(_changeNumberOpacityCoroutine);
                _changeNumberOpacityCoroutine = _coroutineManager.StartCoroutine(ChangeNumberOpacityCoroutine(value, 1f));
            }
        }

        /// <summary>
        /// The value moves by deltaTime times speed and is clamped so it never passes the target.
        /// For example, going from 1 to 0.2 at speed 1 takes about 0.8 seconds. _lastNumberOpacity
        /// is updated every frame, so a fade started later continues from the current value.
        /// </summary>
        private System.Collections.IEnumerator ChangeNumberOpacityCoroutine(float value, float speed)
        {
            var currentValue = _lastNumberOpacity;
            var forward = currentValue < value;
            while (forward ? currentValue < value : currentValue > value)
            {
                currentValue += (forward ? Time.deltaTime : -Time.deltaTime) * speed;
                if (forward)
                {
                    if (currentValue > value) currentValue = value;
                }
                else
                {
                    if (currentValue < value) currentValue = value;
                }
                _lastNumberOpacity = currentValue;
                
                SetNumberMeshOpacity(currentValue, _instance == this);
                yield return null;
            }

            // After an item fades upward, it switches back to the shared number material.
            if (_instance != this && forward)
                _numberRenderer.sharedMaterial = _gameConfig.NumbersMaterial;
            
            _changeNumberOpacityCoroutine = null;
        }

        
        /// <summary>
        /// Set by OtherActionSignal on the hub. It makes the hint's wait restart.
        /// </summary>
        private void OnOtherAction()
        {
            _otherAction = true;
        }
        
        private void StopHintCoroutine()
        {
            if (_hintCoroutine != null)
            {
                _coroutineManager.StopCoroutine(_hintCoroutine);
                _hintCoroutine = null;
            }
        }


        /// <summary>
        /// Animates the shared background tint from white towards the hint colour and back. count
        /// is increased by one, giving that many half passes. For example, count 2 goes up, down,
        /// up and ends on the hint colour, while count 0 only fades up.
        /// </summary>
        private System.Collections.IEnumerator HintPulseCoroutine(int count, float speed, float delay)
        {            
            _gameConfig.BackgroundMaterial.SetColor("_Color", Color.white);
            
            if (delay > 0f)
            { 
                // The flag is set first so the loop always waits at least once. The wait then
                // repeats for as long as another action arrived during the previous wait, so the
                // hint appears only after delay seconds without activity.
                _otherAction = true;
                var expectant = new WaitForSeconds(delay);
                while (_otherAction)
                {
                    _otherAction = false;
                    yield return expectant;
                }
            }
            
            float t = 0f;
            bool forward = true;
            count++;
            for (int i = 0; i < count; i++)
            {
                while (forward ? t < 1f : t > 0f)
                {
                    // Uses the hint colour cached on the hub at Awake, not a per-item value.
                    _lastColor = Color.Lerp(Color.white, _instance._hintColor, t);
                    _gameConfig.BackgroundMaterial.SetColor("_Color", _lastColor);
                    
                    t += (forward ? Time.deltaTime : -Time.deltaTime) * speed;
                    yield return null;
                }
                forward = !forward;
            }

            _hintCoroutine = null;
        }

        /// <summary>
        /// Reveals a filled region by growing a circle outward from the click position, then
        /// completes the item and invokes the callback. With changeLayer, the item is marked
        /// complete and stops taking input before any delay, so it cannot be clicked twice. Without
        /// changeLayer, ItemComplete does nothing unless the item was already complete.
        /// </summary>
        public System.Collections.IEnumerator HideImageItemCoroutine(Vector2 position, bool changeLayer = false, float delay = 0f, System.Action callback = null)
        {
            InitializeCompleteImage();
            
            if (changeLayer)
            {
                IsComplete = true;
                SetColliderStatus(false);
            }

            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            else
            {
                // Waits at least one frame even without a delay, so the image renderer setup takes
                // effect before the main renderer is shown.
                yield return null;
            }
            
            _meshRenderer.enabled = true;

            // When animations are disabled, the reveal is skipped and the item completes right
            // away.
            if (!_runtimeGameConfig.Settings.DisableAnimations)
            {
                if (_meshFilter != null && _meshFilter.sharedMesh != null)
                {
                    var size = _meshFilter.sharedMesh.bounds.size;
                        
                    float dMax = Mathf.Max(size.x, size.y);
                    // The growth rate is chosen so the reveal takes about AddvanceHiddingSpeed
                    // seconds, whatever the mesh size. For example, a 4 by 2 mesh with a setting
                    // of 2 grows 2 units per second and reaches 4 from 0.25 in about 1.9 seconds.
                    float radiusSpeed = dMax / _gameConfig.AddvanceHiddingSpeed;
                        
                    createHiddenMaterial.SetColor("_Color", Color.clear);
                    createHiddenMaterial.SetVector("_ClickPos", position);
                    SetMaterial(createHiddenMaterial);
                        
                    float value = 0.25f;
                    while (value < dMax)
                    {
                        createHiddenMaterial.SetFloat("_Radius", value);
                        value += Time.deltaTime * radiusSpeed;
                        yield return null;
                    }

                    // Returns the reveal material to the hub's pool for reuse by the next region.
                    createHiddenMaterial = null;
                }
            }
            
            ItemComplete(changeLayer);
            
            callback?.Invoke();
        }

        /// <summary>
        /// A 3D collider takes precedence. The 2D collider is touched only when there is no 3D
        /// collider.
        /// </summary>
        private void SetColliderStatus(bool status)
        {
            if (_colliderMeshFilter != null)
            {                                                                
                _colliderMeshFilter.enabled = status;
            }
            else if (_collider2D != null)
            {
                _collider2D.enabled = status;
            }
        }
        
        /// <summary>
        /// Each item destroys the reveal material it still holds. Only the hub destroys the pooled
        /// reveal materials and the per-symbol number materials, because it owns those collections.
        /// </summary>
        private void OnDestroy()
        {                
            if (_createHiddenMaterial != null) Object.Destroy(_createHiddenMaterial);
            
            if (_instance == this)
            {
                foreach (var m in _createHiddenMaterials)
                {
                    Destroy(m);
                }
                foreach (var m in _numbersMaterials.Values)
                {
                    Destroy(m);
                }
            }
        }
    }
}
