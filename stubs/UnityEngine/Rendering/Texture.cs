// Stand-in for UnityEngine.Texture, Texture2D, TextureFormat, FilterMode, TextureWrapMode (Unity engine): a real RGBA32 pixel buffer, PNG/JPG through StbImageSharp/StbImageWriteSharp.
using System;
using System.IO;
using Unity.Collections;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        R16 = 9,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        RHalf = 15,
        RGHalf = 16,
        RGBAHalf = 17,
        RFloat = 18,
        RGFloat = 19,
        RGBAFloat = 20,
        ETC_RGB4 = 34,
        ETC2_RGB = 45,
        ETC2_RGBA1 = 46,
        ETC2_RGBA8 = 47,
        RG16 = 62,
        R8 = 63,
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3,
    }

    public class Texture : Object
    {
        // Pixels as RGBA32, 4 bytes a pixel, rows from the bottom (y = 0) up, as Unity lays them out.
        internal byte[] _pixels = new byte[0];
        internal int _width;
        internal int _height;

        public virtual int width
        {
            get { return _width; }
        }

        public virtual int height
        {
            get { return _height; }
        }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

        internal void Allocate(int width, int height)
        {
            _width = Math.Max(0, width);
            _height = Math.Max(0, height);
            _pixels = new byte[_width * _height * 4];
        }
    }

    public class Texture2D : Texture
    {
        private TextureFormat _format;
        private bool _isReadable = true;

        // For the asset loader: an empty texture.
        private Texture2D() : this(0, 0, TextureFormat.RGBA32, false)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// textureFormat only decides whether alpha is kept, and mipChain is ignored: every texture
        /// here holds one level of 4-byte RGBA32 pixels, while Unity allocates the format's own
        /// layout and, with mipChain, the mip levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _format = textureFormat;
            Allocate(width, height);
            if (!HasAlpha)
            {
                for (int i = 3; i < _pixels.Length; i += 4)
                {
                    _pixels[i] = 255;
                }
            }
        }

        public TextureFormat format
        {
            get { return _format; }
        }

        public bool isReadable
        {
            get { return _isReadable; }
        }

        private bool HasAlpha
        {
            get
            {
                switch (_format)
                {
                    case TextureFormat.RGB24:
                    case TextureFormat.RGB565:
                    case TextureFormat.DXT1:
                    case TextureFormat.ETC_RGB4:
                    case TextureFormat.ETC2_RGB:
                    case TextureFormat.R8:
                    case TextureFormat.R16:
                    case TextureFormat.RG16:
                    case TextureFormat.RHalf:
                    case TextureFormat.RGHalf:
                    case TextureFormat.RFloat:
                    case TextureFormat.RGFloat:
                        return false;
                    default:
                        return true;
                }
            }
        }

        private void CheckReadable()
        {
            if (!_isReadable)
            {
                throw new ArgumentException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts.");
            }
        }

        private int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % _width) + _width) % _width;
                y = ((y % _height) + _height) % _height;
            }
            else
            {
                x = Mathf.Clamp(x, 0, _width - 1);
                y = Mathf.Clamp(y, 0, _height - 1);
            }
            return (y * _width + x) * 4;
        }

        private Color32 Read(int i)
        {
            return new Color32(_pixels[i], _pixels[i + 1], _pixels[i + 2], _pixels[i + 3]);
        }

        private void Write(int i, Color32 c)
        {
            _pixels[i] = c.r;
            _pixels[i + 1] = c.g;
            _pixels[i + 2] = c.b;
            _pixels[i + 3] = HasAlpha ? c.a : (byte)255;
        }

        public Color GetPixel(int x, int y)
        {
            CheckReadable();
            return _width == 0 || _height == 0 ? Color.clear : (Color)Read(Index(x, y));
        }

        public void SetPixel(int x, int y, Color color)
        {
            CheckReadable();
            if (x >= 0 && y >= 0 && x < _width && y < _height)
            {
                Write((y * _width + x) * 4, color);
            }
        }

        public Color[] GetPixels()
        {
            return GetPixels(0, 0, _width, _height);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckReadable();
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] colors = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    colors[j * blockWidth + i] = Read(((y + j) * _width + x + i) * 4);
                }
            }
            return colors;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, _width, _height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckReadable();
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    Write(((y + j) * _width + x + i) * 4, colors[j * blockWidth + i]);
                }
            }
        }

        public Color32[] GetPixels32()
        {
            CheckReadable();
            Color32[] colors = new Color32[_width * _height];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = Read(i * 4);
            }
            return colors;
        }

        public void SetPixels32(Color32[] colors)
        {
            CheckReadable();
            if (colors == null || colors.Length < _width * _height)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int i = 0; i < _width * _height; i++)
            {
                Write(i * 4, colors[i]);
            }
        }

        private void CheckBlock(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > _width || y + blockHeight > _height)
            {
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + _width + ") or (" + y + " + " + blockHeight + " > " + _height + ")");
            }
        }

        // The pixels live in managed memory here: nothing to upload.
        public void Apply()
        {
            Apply(true, false);
        }

        /// <summary>
        /// Only makeNoLongerReadable has an effect here and updateMipmaps is ignored, since no mip
        /// levels exist; Unity uploads the pixels and, when updateMipmaps is true, rebuilds the mip
        /// levels.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false)
        {
            if (makeNoLongerReadable)
            {
                _isReadable = false;
            }
        }

        /// <summary>
        /// The copy is always 4 bytes a pixel, bottom row first, whatever the format; Unity returns
        /// the bytes in the texture's own format, mip levels included.
        /// </summary>
        public byte[] GetRawTextureData()
        {
            CheckReadable();
            return (byte[])_pixels.Clone();
        }

        // A view over the texture's own buffer: writes go straight into the texture.
        public NativeArray<T> GetRawTextureData<T>() where T : struct
        {
            CheckReadable();
            return new NativeArray<T>(_pixels);
        }

        /// <summary>
        /// Expects that same RGBA32 layout of width × height × 4 bytes for every format, and bytes
        /// past that are not read; Unity expects the texture's own format.
        /// </summary>
        public void LoadRawTextureData(byte[] data)
        {
            if (data == null || data.Length < _pixels.Length)
            {
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            }
            Buffer.BlockCopy(data, 0, _pixels, 0, _pixels.Length);
        }

        // Copies a block of the active RenderTexture (pixels from its bottom-left) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            CheckReadable();
            RenderTexture rt = RenderTexture.active;
            // With no active RenderTexture this stub logs an error and copies nothing, while Unity
            // reads the screen's frame buffer; recalculateMipMaps is ignored.
            if (rt == null)
            {
                Debug.LogError("ReadPixels was called to read pixels from system frame buffer, while not inside drawing frame.");
                return;
            }
            int sx0 = Mathf.RoundToInt(source.x);
            int sy0 = Mathf.RoundToInt(source.y);
            int w = Mathf.RoundToInt(source.width);
            int h = Mathf.RoundToInt(source.height);
            for (int j = 0; j < h; j++)
            {
                int sy = sy0 + j;
                int dy = destY + j;
                if (sy < 0 || sy >= rt._height || dy < 0 || dy >= _height)
                {
                    continue;
                }
                for (int i = 0; i < w; i++)
                {
                    int sx = sx0 + i;
                    int dx = destX + i;
                    if (sx < 0 || sx >= rt._width || dx < 0 || dx >= _width)
                    {
                        continue;
                    }
                    int si = (sy * rt._width + sx) * 4;
                    Write((dy * _width + dx) * 4, new Color32(rt._pixels[si], rt._pixels[si + 1], rt._pixels[si + 2], rt._pixels[si + 3]));
                }
            }
        }

        // Decodes PNG/JPG (and what else stb reads); size and format follow the image. False when not an image.
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Data == null)
            {
                return false;
            }
            bool png = data.Length > 4 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            _format = png ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            Allocate(image.Width, image.Height);
            int row = image.Width * 4;
            for (int y = 0; y < image.Height; y++)
            {
                Buffer.BlockCopy(image.Data, (image.Height - 1 - y) * row, _pixels, y * row, row);
            }
            if (!HasAlpha)
            {
                for (int i = 3; i < _pixels.Length; i += 4)
                {
                    _pixels[i] = 255;
                }
            }
            _isReadable = !markNonReadable;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            return Encode(true, 0);
        }

        public byte[] EncodeToJPG()
        {
            return EncodeToJPG(75);
        }

        public byte[] EncodeToJPG(int quality)
        {
            return Encode(false, Mathf.Clamp(quality, 1, 100));
        }

        private byte[] Encode(bool png, int quality)
        {
            CheckReadable();
            bool alpha = png && HasAlpha;
            int channels = alpha ? 4 : 3;
            byte[] flipped = new byte[_width * _height * channels];
            for (int y = 0; y < _height; y++)
            {
                for (int x = 0; x < _width; x++)
                {
                    int s = (y * _width + x) * 4;
                    int d = ((_height - 1 - y) * _width + x) * channels;
                    for (int c = 0; c < channels; c++)
                    {
                        flipped[d + c] = _pixels[s + c];
                    }
                }
            }
            var components = alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue;
            var writer = new StbImageWriteSharp.ImageWriter();
            using (var stream = new MemoryStream())
            {
                if (png)
                {
                    writer.WritePng(flipped, _width, _height, components, stream);
                }
                else
                {
                    writer.WriteJpg(flipped, _width, _height, components, stream, quality);
                }
                return stream.ToArray();
            }
        }
    }
}
