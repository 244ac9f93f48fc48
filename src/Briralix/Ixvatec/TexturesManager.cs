using System;
using System.Collections.Generic;
using UnityEngine;

namespace Briralix.Ixvatec
{
    /// <summary>
    /// The textures made from loaded files (previews, screenshots, music covers), kept by key so that a picture
    /// decoded once is shared by every list item that shows it.
    /// </summary>
    public class TexturesManager
    {
        private readonly Dictionary<string, Texture2D> _textures = new Dictionary<string, Texture2D>();

        public bool ContainsTexture(string key)
        {
            return GetTexture(key) != null;
        }

        public Texture2D GetTexture(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;

            Texture2D texture;
            if (!_textures.TryGetValue(key, out texture))
                return null;

            if (texture == null)
            {
                // destroyed elsewhere (Unity's null): forget it
                _textures.Remove(key);
                return null;
            }

            return texture;
        }

        /// <summary>
        /// Decodes PNG/JPG bytes (a signed screenshot loses its LodePng signature first) into a texture named by the
        /// key, keeps it and hands it to the callback; null when the bytes are not an image.
        /// </summary>
        public void LoadTextureFromBytes(string key, ref byte[] bytes, TextureFormat textureFormat, Vector2Int size,
            Action<Texture2D> callback)
        {
            var texture = GetTexture(key);
            if (texture == null && bytes != null && bytes.Length > 0)
            {
                texture = CreateTexture(key, bytes, textureFormat, size);
                if (texture != null && !string.IsNullOrEmpty(key))
                    _textures[key] = texture;
            }

            if (callback != null)
                callback(texture);
        }

        /// <summary>Forgets the texture of that key; the texture itself stays with whoever shows it.</summary>
        public void RemoveImageTexture(string key)
        {
            if (!string.IsNullOrEmpty(key))
                _textures.Remove(key);
        }

        private static Texture2D CreateTexture(string key, byte[] bytes, TextureFormat textureFormat, Vector2Int size)
        {
            Texture2D texture = null;
            try
            {
                var data = RemoveSignature(bytes, GameConstants.LodePngSignature);
                texture = new Texture2D(Math.Max(size.x, 2), Math.Max(size.y, 2), textureFormat, false);
                if (texture.LoadImage(data))
                {
                    texture.name = key ?? string.Empty;
                    return texture;
                }

                DebugManager.LogWarningFormat("LoadTextureFromBytes: {0} is not an image ({1} bytes)", key,
                    bytes.Length);
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }

            if (texture != null)
                UnityEngine.Object.Destroy(texture);

            return null;
        }

        private static byte[] RemoveSignature(byte[] bytes, byte[] signature)
        {
            if (signature == null || signature.Length == 0 || bytes.Length < signature.Length)
                return bytes;

            for (var i = 0; i < signature.Length; i++)
            {
                if (bytes[i] != signature[i])
                    return bytes;
            }

            var data = new byte[bytes.Length - signature.Length];
            Buffer.BlockCopy(bytes, signature.Length, data, 0, data.Length);
            return data;
        }
    }
}
