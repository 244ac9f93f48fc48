/*
 * Stamps a watermark onto a texture and can undo it. AddWatermark first removes its own earlier
 * mark, then saves the pixels it covers along with their rectangle and the texture.
 * DeleteWatermark writes those pixels back, but only to that same texture. Clear forgets the saved
 * state without restoring it. The button only forwards taps to onClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public class UIWatermarkElement : MonoBehaviour
    {
        [SerializeField] private Button _button;

        [Inject] private readonly GameConfig _gameConfig;

        private Texture2D _markedTexture;
        private int _x;
        private int _y;
        private int _width;
        private int _height;
        private Color[] _originalPixels;

        public event Action onClick;

        private void Awake()
        {
            _button.onClick.AddListener(() => onClick?.Invoke());
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Clear()
        {
            _markedTexture = null;
            _originalPixels = null;
        }

        // Blends the watermark into the bottom right corner (WatermarkSpace pixels from the edges), keeping the covered pixels.
        public bool AddWatermark(Texture2D texture, Texture2D watermark)
        {
            if (texture == null || watermark == null)
            {
                return false;
            }
            DeleteWatermark(texture);
            // A watermark larger than the texture is cut to the texture's size. Its right-hand
            // part is kept, because the source read starts at watermark.width - width.
            var width = Mathf.Min(watermark.width, texture.width);
            var height = Mathf.Min(watermark.height, texture.height);
            // x is clamped into range: a 1000-wide texture, a 200-wide mark and a spacing of 20
            // give x = 780. y sits WatermarkSpace.y above the bottom edge.
            var x = Mathf.Clamp(texture.width - width - (int)_gameConfig.WatermarkSpace.x, 0, texture.width - width);
            var y = Mathf.Clamp((int)_gameConfig.WatermarkSpace.y, 0, texture.height - height);
            _originalPixels = texture.GetPixels(x, y, width, height);
            var mark = watermark.GetPixels(watermark.width - width, 0, width, height);
            var pixels = new Color[_originalPixels.Length];
            for (var i = 0; i < pixels.Length; i++)
            {
                // Each pixel moves toward the opaque watermark colour by the mark's alpha: 0 keeps
                // the original pixel and 1 replaces it.
                pixels[i] = Color.Lerp(_originalPixels[i], new Color(mark[i].r, mark[i].g, mark[i].b, 1f), mark[i].a);
            }
            texture.SetPixels(x, y, width, height, pixels);
            texture.Apply();
            _markedTexture = texture;
            _x = x;
            _y = y;
            _width = width;
            _height = height;
            return true;
        }

        public bool DeleteWatermark(Texture2D texture)
        {
            if (texture == null || texture != _markedTexture || _originalPixels == null)
            {
                return false;
            }
            texture.SetPixels(_x, _y, _width, _height, _originalPixels);
            texture.Apply();
            Clear();
            return true;
        }
    }
}
