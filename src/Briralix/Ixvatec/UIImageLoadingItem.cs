/*
 * Each item follows its own list's drag signals, matched by the list type string. Start-drag sets
 * _draging; end-drag, enabling, or bytes arriving while idle decode held bytes or call the
 * subclass's LoadImage. Textures are decoded through TexturesManager under GetTextureId, and an id
 * already cached returns the cached texture, so items with the same id share it. Disabling drops
 * only the displayed reference; switching to another entry also evicts the old texture from the
 * cache. Subscriptions start on the first SetItem and end in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    /// <summary>
    /// An item of a UIImageLoadingList: shows its entry's preview, loaded lazily (bytes while the list is dragged, the
    /// texture when the drag ends). Items are cloned without injection, so they reach the services through the first
    /// (injected) instance.
    /// </summary>
    public abstract class UIImageLoadingItem<T> : MonoBehaviour
    {
        [SerializeField] protected RawImage _image;
        [SerializeField] protected IUITweener _loadingTweener;

        [Inject] private readonly GameConfig gameConfig;
        [Inject] private readonly SignalBus signalBus;
        [Inject] private readonly CoroutineManager coroutineManager;
        [Inject] private readonly FileManager fileManager;
        [Inject] private readonly TexturesManager texturesManager;

        /// <summary>
        /// Set by the first item to wake; the static accessors read services through it, so an
        /// injected item must have woken first. Statics are per closed generic type, so each T has
        /// its own.
        /// </summary>
        private static UIImageLoadingItem<T> _instance;
        protected static GameConfig _gameConfig => _instance.gameConfig;
        protected static SignalBus _signalBus => _instance.signalBus;
        protected static CoroutineManager _coroutineManager => _instance.coroutineManager;
        protected static FileManager _fileManager => _instance.fileManager;
        protected static TexturesManager _texturesManager => _instance.texturesManager;

        protected KeyValuePair<string, T> _imageItem;
        protected string _listType;
        protected bool _initializeSignals;
        protected bool _loadingTexture;
        protected bool _draging;
        protected bool _enabled;
        /// <summary>
        /// When false, disabling keeps the texture; forced unloads ignore it.
        /// </summary>
        protected bool _needUnload = true;
        private byte[] _textureBytes;

        protected string GetItemId => _imageItem.Key;

        /// <summary>
        /// Bytes that arrive while idle are decoded at once via the end-drag path; during a drag
        /// they wait for the drag to end.
        /// </summary>
        protected byte[] textureBytes
        {
            get { return _textureBytes; }
            set
            {
                _textureBytes = value;
                if (!_draging && value != null && value.Length > 0)
                {
                    OnUIImageListEndDrag(_listType);
                }
            }
        }

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        protected virtual void OnEnable()
        {
            _enabled = true;
            // An item re-enabled with an entry reloads, unless a drag is in progress.
            if (!string.IsNullOrEmpty(_imageItem.Key) && !_draging)
            {
                OnUIImageListEndDrag(_listType);
            }
        }

        protected virtual void OnDisable()
        {
            _enabled = false;
            // Not forced, so the shared cache keeps the texture for other items.
            UnloadTexture();
        }

        protected virtual void OnDestroy()
        {
            if (_initializeSignals)
            {
                _signalBus.TryUnsubscribe<OnUIImageListStartDragSignal>(OnUIImageListStartDrag);
                _signalBus.TryUnsubscribe<OnUIImageListEndDragSignal>(OnUIImageListEndDrag);
            }
        }

        public void SetItem(GameEnums.ImageListMode listType, KeyValuePair<string, T> item)
        {
            SetItem(listType.ToString(), item);
        }

        public virtual void SetItem(string listType, KeyValuePair<string, T> item)
        {
            // Subscribes once per item; the flag also tells OnDestroy to unsubscribe.
            if (!_initializeSignals)
            {
                _initializeSignals = true;
                _signalBus.Subscribe<OnUIImageListStartDragSignal>(OnUIImageListStartDrag);
                _signalBus.Subscribe<OnUIImageListEndDragSignal>(OnUIImageListEndDrag);
            }

            // Reused for a different entry: the forced unload evicts the old texture by its name,
            // which TexturesManager sets to the key.
            if (_imageItem.Key != item.Key)
            {
                UnloadTexture(true);
                name = item.Key;
            }

            _listType = listType;
            _imageItem = item;
            // While dragging, loading waits for the end-drag signal.
            if (_enabled && !_draging)
            {
                LoadImage();
            }
        }

        private void OnUIImageListStartDrag(OnUIImageListStartDragSignal signal)
        {
            // Only drags of this item's own list count.
            if (signal.ListType == _listType)
            {
                _draging = true;
            }
        }

        private void OnUIImageListEndDrag(OnUIImageListEndDragSignal signal)
        {
            if (signal.ListType == _listType)
            {
                OnUIImageListEndDrag(signal.ListType);
            }
        }

        protected virtual void OnUIImageListEndDrag(string listType)
        {
            // Cleared even for disabled or empty items, so none stays in drag mode.
            _draging = false;
            if (!_enabled || string.IsNullOrEmpty(_imageItem.Key))
            {
                return;
            }

            // Held bytes are decoded without reloading; passing the field by ref lets SetImage
            // clear it.
            if (_textureBytes != null && _textureBytes.Length > 0)
            {
                SetImage(ref _textureBytes);
            }
            else
            {
                LoadImage();
            }
        }

        protected abstract void LoadImage();

        protected abstract void SetImage(ref byte[] bytes);

        protected void SetImage(ref byte[] bytes, TextureFormat format, Vector2Int resolution)
        {
            // Nulls the caller's reference, and the field when _textureBytes is passed, so the
            // array is not kept after decoding.
            var data = bytes;
            bytes = null;
            // A cached id ignores the bytes and returns the cached texture; bytes that are not an
            // image give null.
            _texturesManager.LoadTextureFromBytes(GetTextureId(), ref data, format, resolution, SetImage);
        }

        protected virtual void SetImage(Texture2D texture)
        {
            _loadingTexture = false;
            _textureBytes = null;
            StopLoadingTween();
            // A null texture keeps the previous picture, but the loading tween still stops.
            if (_image != null && texture != null)
            {
                _image.texture = texture;
            }
        }

        protected virtual string GetTextureId()
        {
            return GetItemId;
        }

        protected virtual void StopLoadingTween()
        {
            if (_loadingTweener != null)
            {
                _loadingTweener.Stop();
            }
        }

        protected virtual void UnloadTexture(bool force = false)
        {
            if (!force && !_needUnload)
            {
                return;
            }

            // Only a forced unload evicts from the shared cache, keyed by the texture's name.
            if (force && _image != null && _image.texture != null)
            {
                _texturesManager.RemoveImageTexture(_image.texture.name);
            }

            if (_image != null)
            {
                _image.texture = null;
            }

            _textureBytes = null;
            _loadingTexture = false;
        }
    }
}
