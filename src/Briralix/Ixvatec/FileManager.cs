/*
 * Loads, caches, saves and deletes game files. Downloaded asset bundles become instantiated
 * GameObjects, and preview and music images become textures. User screenshots are encoded off the
 * main thread and written under the persistent data path. File bytes come from
 * StorageManager.GetFile, given a priority, a relative folder and a compression flag, and results
 * return through callbacks, often after a coroutine on CoroutineManager or GlobalCoroutineManager.
 * A static prefab cache and all loaded AssetBundles are released on scene unload once Initialize
 * has run, and a failed bundle load deletes its local copy so the next request fetches it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
    public partial class FileManager : IInitializable
    {
        /// <summary>
        /// Prefabs loaded from bundles, keyed by the relative path built from folder and file name.
        /// It is static, so every FileManager shares it, and it is filled only by loads that do not
        /// unload all bundles first.
        /// </summary>
        private static readonly Dictionary<string, GameObject> _loadedAssetBundles = new Dictionary<string, GameObject>();
        [Inject] private readonly GameConfig _gameConfig;
        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject] private readonly CoroutineManager _coroutineManager;
        [Inject] private readonly GlobalCoroutineManager _globalCoroutineManager;
        [Inject] private readonly MonoBehaviourManager _monoBehaviourManager;
        [Inject] private readonly StorageManager _storageManager;
        [Inject] private readonly TexturesManager _texturesManager;

        public void Initialize()
        {
            // Without this subscription the static cache would keep prefabs from a previous scene.
            // It would also hold references to objects destroyed by the next
            // UnloadAllAssetBundles(true).
            _monoBehaviourManager.OnSceneUnloadedSignal += Dispose;
        }

        private void Dispose()
        {
            // Clears the cache before unloading with true, which also destroys objects loaded from
            // the bundles, so no cache entry is left pointing at a destroyed prefab.
            _loadedAssetBundles.Clear();
            AssetBundle.UnloadAllAssetBundles(true);
        }
       
        public void LoadCollectionPreviewTexture(string key, GameEnums.ImageListMode type, string fileName,
            Action<byte[]> callback, Action<Texture2D> textureCallback)
        {
            // A texture already held under key is returned synchronously through textureCallback,
            // and the byte callback is not called. Otherwise raw bytes arrive through callback and
            // the caller decodes them.
            if (_texturesManager.ContainsTexture(key))
            {
                var texture = _texturesManager.GetTexture(key);
                textureCallback(texture);
                return;
            }

            // Each mode differs only in the bundle subfolder under GetBundlePath, and all of them
            // request compressed files. A mode outside these four cases requests nothing and calls
            // neither callback.
            switch (type)
            {
                case GameEnums.ImageListMode.Collections:
                    _storageManager.GetFile(GameEnums.FileDownloadPriority.Image,
                        GetLocalPath(_gameConfig.GetBundlePath(), _gameConfig.CollectionsBundlePath),
                        fileName, true, callback);
                    break;
                case GameEnums.ImageListMode.Categories:
                    _storageManager.GetFile(GameEnums.FileDownloadPriority.Image,
                        GetLocalPath(_gameConfig.GetBundlePath(), _gameConfig.CategoriesBundlePath),
                        fileName, true, callback);
                    break;
                case GameEnums.ImageListMode.OurGames:
                    _storageManager.GetFile(GameEnums.FileDownloadPriority.Image,
                        GetLocalPath(_gameConfig.GetBundlePath(), _gameConfig.OurGamesBundlePath),
                        fileName, true, callback);
                    break;
                case GameEnums.ImageListMode.News:
                    _storageManager.GetFile(GameEnums.FileDownloadPriority.Image,
                        GetLocalPath(_gameConfig.GetBundlePath(), _gameConfig.NewsBundlePath),
                        fileName, true, callback);
                    break;
            }
        }

        public void LoadMusicTexture(string key, string fileName, Action<Texture2D> callback)
        {
            // Unlike the preview path, this decodes the bytes into a texture with the configured
            // music format and size via LoadTexture.
            LoadTexture(key, GetLocalPath(_gameConfig.GetBundlePath(),
                    _gameConfig.GetGameConfigValue(GameEnums.GameConfigs.AUDIO_RECORDING)), fileName, true,
                _gameConfig.MusicImageFormat, _gameConfig.MusicImageSize, callback);
        }

        public void LoadImageAsset(string fileName, Vector2 position, Action<AssetImage> callback)
        {
            // Passes true for unloadedAllAssetBundles, so every image asset load first unloads all
            // bundles and never uses the prefab cache. The callback gets null when loading failed
            // or the instantiated object lacks AssetImage.
            LoadAsset(GetLocalPath(_gameConfig.GetBundlePath(), _gameConfig.GetImagesBundlePath()),
                fileName,
                false,
                position,
                obj => { callback(obj != null ? obj.GetComponent<AssetImage>() : null); },
                true);
        }

        public void BadAssetImageFile(string fileName)
        {
            try
            {
                // Builds the absolute path the bundle is stored at: persistent data path, bundle
                // folder, images folder, file name. Deleting it forces the next LoadImageAsset to
                // download the file again.
                var localPath = GetLocalPath(Application.persistentDataPath, _gameConfig.GetBundlePath(), _gameConfig.GetImagesBundlePath(), fileName);
                if (File.Exists(localPath))
                    File.Delete(localPath);
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }
        }

        public void LoadTopBannersAsset(string fileName, Action<UITopBanner> callback)
        {
            // The bundle path is passed as given, not combined with GetBundlePath. Passing false
            // keeps other bundles loaded and lets a second request for the same banner reuse the
            // cached prefab until the scene unloads.
            LoadAsset(_gameConfig.GetTopBannersBundlePath,
                fileName,
                false,
                Vector2.zero,
                obj => { callback(obj != null ? obj.GetComponent<UITopBanner>() : null); },
                false);
        }

        private void LoadAsset(string path, string fileName, bool compressed, Vector2 position,
            Action<GameObject> callback, bool unloadedAllAssetBundles)
        {
            // GetLocalPath(path, fileName) is the relative path that keys the cache. It is also
            // the path deleted under persistent data when the bytes cannot be turned into an
            // object.
            _storageManager.GetFile(GameEnums.FileDownloadPriority.Asset, path, fileName, compressed, result =>
            {
                _coroutineManager.StartCoroutine(CreateObjectFromFile(result, GetLocalPath(path, fileName), null,
                    position, callback, unloadedAllAssetBundles));
            });
        }

        private static IEnumerator CreateObjectFromFile(byte[] bytes, string filePath, Transform parent,
            Vector2 position, [NotNull] Action<GameObject> callback, bool unloadedAllAssetBundles = true)
        {
            if (bytes != null && bytes.Length > 0)
            {
                GameObject asset = null;

                if (unloadedAllAssetBundles)
                {
                    // Unloading with true destroys objects from all bundles, including prefabs in
                    // the static cache, so this mode skips the cache lookup.
                    AssetBundle.UnloadAllAssetBundles(true);
                }
                else
                {
                    // On a miss asset stays null and the bundle is loaded from bytes below. A
                    // destroyed cached object also compares equal to null through Unity's
                    // overloaded operator.
                    _loadedAssetBundles.TryGetValue(filePath, out asset);
                }

                if (asset == null)
                {
                    AssetBundleCreateRequest bundle = null;
                    try
                    {
                        // LoadFromMemoryAsync can throw on bad input. The exception is logged,
                        // bundle stays null and control falls through to the failure path.
                        bundle = AssetBundle.LoadFromMemoryAsync(bytes);
                    }
                    catch (Exception e)
                    {
                        DebugManager.LogException(e);
                    }

                    if (bundle != null)
                    {
                        yield return bundle;

                        if (bundle.assetBundle != null)
                        {
                            var assetLoadRequest =
                                bundle.assetBundle.LoadAssetAsync<GameObject>(bundle.assetBundle.GetAllAssetNames()[0]);

                            yield return assetLoadRequest;

                            if (assetLoadRequest != null && assetLoadRequest.asset != null)
                            {
                                asset = assetLoadRequest.asset as GameObject;

                                if (!unloadedAllAssetBundles)
                                {
                                    _loadedAssetBundles.Add(filePath, asset);
                                }

                                // Unloading with false frees the bundle's own data but keeps the
                                // loaded prefab alive, which is what lets the cached entry be
                                // instantiated later.
                                bundle.assetBundle.Unload(false);
                            }
                        }
                    }
                }

                if (asset != null)
                {
                    // The prefab itself stays untouched in the cache, and each call receives a
                    // fresh instance at position with no rotation. Parent is always null from
                    // LoadAsset.
                    var newAsset = UnityEngine.Object.Instantiate(asset, position, Quaternion.identity, parent);
                    callback(newAsset);
                    yield break;
                }
            }

            try
            {
                // Reached for empty or null bytes and for any load that produced no GameObject.
                // For example, "bundles/images/a1" becomes persistentDataPath/bundles/images/a1,
                // and that file is deleted before callback receives null.
                filePath = GetLocalPath(Application.persistentDataPath, filePath);
                if (File.Exists(filePath))
                    File.Delete(filePath);
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }

            DebugManager.LogWarningFormat("Failed CreateObjectFromFile: {0}", filePath);
            callback(null);
        }

        public void CacheImageAsset(string fileName)
        {
            CacheAsset(GetLocalPath(_gameConfig.GetBundlePath(), _gameConfig.GetImagesBundlePath()), fileName, false);
        }

        private void CacheAsset(string path, string fileName, bool compressed)
        {
            // Only fetches the file into local storage with the lowest-named priority and creates
            // no object.
            _storageManager.CacheFile(GameEnums.FileDownloadPriority.Cache, path, fileName, compressed);
        }

        private void LoadTexture(string key, string path, string fileName, bool compressed,
            TextureFormat textureFormat, Vector2Int size, Action<Texture2D> callback)
        {
            // An empty or null key does nothing at all: neither the cache lookup nor the download
            // runs, and callback is never invoked.
            if (!string.IsNullOrEmpty(key))
            {
                if (_texturesManager.ContainsTexture(key))
                {
                    var texture = _texturesManager.GetTexture(key);
                    callback(texture);
                    return;
                }

                _storageManager.GetFile(GameEnums.FileDownloadPriority.Image, path, fileName, compressed, result =>
                {
                    // Decoding, the target format and size, and the eventual callback are all
                    // handed to TexturesManager.
                    _texturesManager.LoadTextureFromBytes(key, ref result, textureFormat,
                        size, callback);
                });
            }
        }
        
        public bool CheckUserScreenshot(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;

            // Looks only in the user screenshot folder under persistent data,
            // GetScreenshotPath(true), not the default one.
            var userPreviewPath = Path.Combine(Application.persistentDataPath, _gameConfig.GetScreenshotPath(true),
                fileName);
            try
            {
                if (File.Exists(userPreviewPath))
                    return true;
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }

            return false;
        }

        public bool LoadScreenshotFile(string imageKey, ImageModel imageItem, GameEnums.DevicePower maxQuality,
            bool ignoreDefault, Action<string,byte[], bool> callback, Action<Texture2D> textureCallback,
            out GameEnums.DevicePower quality)
        {
            // If maxQuality is below 2 the loop does not run and quality stays maxQuality.
            // Otherwise it ends as the last level tried, which is 2 when no file was found.
            quality = maxQuality;

            // Walks quality down from maxQuality to 2 and stops at the first level whose user
            // screenshot exists locally. For example, a maxQuality of 4 with files only for level
            // 3 checks 4, then loads 3 and returns true with quality 3.
            for (int i = (byte) maxQuality; i >= 2; i--)
            {
                quality = (GameEnums.DevicePower) i;
                if (CheckUserScreenshot(imageItem.GetScreenshot((GameEnums.DevicePower) i)))
                {
                    LoadScreenshotFile(imageKey,imageItem.GetScreenshot((GameEnums.DevicePower)i), ignoreDefault, callback, textureCallback);
                    return true;
                }
            }

            return false;
        }

        public void LoadScreenshotFile(string imageKey, string fileName, bool ignoreDefault,
            Action<string, byte[], bool> callback, Action<Texture2D> textureCallback)
        {
            // The texture cache here is keyed by fileName, not imageKey.
            if (_texturesManager.ContainsTexture(fileName))
            {
                var texture = _texturesManager.GetTexture(fileName);
                textureCallback(texture);
                return;
            }

            // The user's own screenshot is used only if the runtime config marks the image as
            // worked on and the file exists. The callback's third argument true tells the caller
            // the bytes came from the user folder.
            if (_runtimeGameConfig.IsImageWorkedOn(imageKey) && CheckUserScreenshot(fileName))
            {
                _storageManager.GetFile(GameEnums.FileDownloadPriority.Preview, _gameConfig.GetScreenshotPath(true),
                    fileName, false, result => { callback(imageKey, result, true); });
                return;
            }

            // Falls back to the compressed default screenshot, flagged false. With ignoreDefault
            // set and no user file, neither callback is called.
            if (!ignoreDefault)
            {
                _storageManager.GetFile(GameEnums.FileDownloadPriority.Preview, _gameConfig.GetScreenshotPath(false),
                    fileName, true, result => { callback(imageKey, result, false); });
            }
        }

        public void SaveUncompletedScreenshotForNotification(Texture2D texture,
            Action<string> callback = null)
        {
            byte[] textureData = null;
            var width = 0;
            var height = 0;
            // A null texture leaves null data and zero size, which
            // ConvertAndSaveScreenshotCoroutine answers with callback(null).
            if (texture != null)
            {
                textureData = texture.GetRawTextureData();
                width = texture.width;
                height = texture.height;
            }

            SaveUncompletedScreenshotForNotification(ref textureData, width, height, callback);
        }

        public void SaveUncompletedScreenshotForNotification(ref byte[] textureData, int width, int height,
            Action<string> callback = null)
        {
            // Always writes the same file name, unsigned and with invert set, so each save
            // replaces the previous one and DeleteUncompletedScreenshotForNotification can find
            // it.
            SaveScreenshot("last_save.jpg", ref textureData, width, height, false, true, callback);
        }

        public void DeleteUncompletedScreenshotForNotification()
        {
            DeleteScreenshot("last_save.jpg");
        }

        public void SaveScreenshot(string fileName, Texture2D texture, bool signFile = true, bool invert = false,
            Action<string> callback = null)
        {
            try
            {
                // A null texture throws here. The exception is logged and the callback is not
                // called.
                var bytes = texture.GetRawTextureData();
                SaveScreenshot(fileName, ref bytes, texture.width, texture.height, signFile, invert, callback);
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }
        }

        public void SaveScreenshot(string fileName, ref byte[] bytes, int width, int height, bool signFile = true,
            bool invert = false,
            Action<string> callback = null)
        {
            // Started on the global coroutine manager, so the encode and write keep running
            // independently of the scene-level CoroutineManager.
            _globalCoroutineManager.StartCoroutine(ConvertAndSaveScreenshotCoroutine(fileName, bytes, width, height,
                signFile,
                invert, callback));
        }

        private IEnumerator ConvertAndSaveScreenshotCoroutine(string fileName, byte[] bytes, int width, int height,
            bool signFile, bool invert,
            Action<string> callback)
        {
            byte[] fileBytes = null;

            if (bytes != null && bytes.Length > 0)
            {
                // PNG encoding runs on a thread-pool task to keep the main thread free. fileBytes
                // is captured by the lambda and read back only after the task finishes.
                var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        if (invert)
                            InverseArray(ref bytes, width * 4);

                        var encoded = LodePngPlugin.Encode32(ref bytes, (uint) width, (uint) height);

                        // Output no longer than ScreenshotMiniSize is treated as failed, so
                        // fileBytes stays null and no file is written.
                        if (encoded != null && encoded.Length > _gameConfig.ScreenshotMiniSize)
                        {
                            if (signFile)
                            {
                                // The signature goes first and the PNG data follows it. With 1000
                                // encoded bytes and a signature of length L, the result is 1000 +
                                // L bytes, with the PNG starting at offset L.
                                var signedBytes = new byte[encoded.Length + GameConstants.LodePngSignature.Length];
                                encoded.CopyTo(signedBytes, GameConstants.LodePngSignature.Length);
                                GameConstants.LodePngSignature.CopyTo(signedBytes, 0);
                                encoded = signedBytes;
                            }

                            fileBytes = encoded;
                        }
                        else if (encoded != null)
                        {
                            try
                            {
                                // Throwing and catching immediately sends the failure through
                                // LogException with a stack trace, without leaving the task.
                                throw new Exception("LogErrorEncode32");
                            }
                            catch (Exception e)
                            {
                                DebugManager.LogException(e);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions are caught inside the task, so it normally completes rather
                        // than faults, and the result is judged by fileBytes alone.
                        DebugManager.LogException(e);
                    }
                });

                // WaitUntil polls each frame, so the callback runs back on the main thread after
                // the task ends.
                yield return new WaitUntil(() => task.IsFaulted || task.IsCompleted);

                if (fileBytes != null && fileBytes.Length > _gameConfig.ScreenshotMiniSize)
                {
                    _globalCoroutineManager.StartCoroutine(SaveScreenshotCoroutine(fileName, fileBytes, callback));
                    yield break;
                }
            }

            // Empty input, encode failure or too-small output all end here with a null path.
            if (callback != null)
                callback(null);
        }
        
        public void SaveScreenshot(string fileName, ref byte[] bytes, Action<string> callback)
        {
            // Writes the bytes exactly as given, with no encoding, inversion or signature.
            _globalCoroutineManager.StartCoroutine(SaveScreenshotCoroutine(fileName, bytes, callback));
        }
        private IEnumerator SaveScreenshotCoroutine(string fileName, byte[] bytes, Action<string> callback)
        {
            if (bytes != null && bytes.Length > 0)
            {
                var userScreenshotsPath = GetLocalPath(Application.persistentDataPath,
                    _gameConfig.GetScreenshotPath(true));

                var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    // CreateDirectory logs and swallows its own failure. The write that follows
                    // then throws, faults the task and yields a null path.
                    CreateDirectory(userScreenshotsPath);
                    userScreenshotsPath = GetLocalPath(userScreenshotsPath, fileName);
                    File.WriteAllBytes(userScreenshotsPath, bytes);
                });

                yield return new WaitUntil(() => task.IsCompleted || task.IsFaulted);

                DebugManager.LogFormat("SaveScreenshotCoroutine: {0} ({1}) - {2}", fileName, userScreenshotsPath,
                    !task.IsFaulted);
                if (callback != null)
                    callback(task.IsFaulted ? null : userScreenshotsPath);
            }
            else
            {
                DebugManager.LogWarningFormat("SaveScreenshotCoroutine: {0} - {1}", fileName, false);
                if (callback != null)
                    callback(null);
            }
        }

        public void LoadAudio(string fileName, Action<AudioClip> callback)
        {
            // The folder is built by appending "/" instead of GetLocalPath, and the audio request
            // is uncompressed.
            _storageManager.GetAudioFile(GameEnums.FileDownloadPriority.Audio,
                _gameConfig.GetGameConfigValue(GameEnums.GameConfigs.AUDIO_RECORDING) + "/",
                fileName, false, callback);
        }

        private static string GetLocalPath(params string[] paths)
        {
            // Path.Combine drops every segment before one that is rooted, so an absolute segment
            // replaces the persistent data prefix.
            return Path.Combine(paths);
        }

        public static void CreateDirectory(string path)
        {
            // An existing directory is left alone. A creation error is logged and not rethrown, so
            // callers must tolerate the directory still being missing.
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception e)
                {
                    DebugManager.LogException(e);
                }
            }
        }

        public void DeleteScreenshots(ImageModel imageItem)
        {
            if (imageItem != null)
            {
                // Deletes the user screenshot for each of the three quality levels, skipping any
                // level with no file name.
                if (!string.IsNullOrEmpty(imageItem.GetScreenshot(GameEnums.DevicePower.HIGHT)))
                    DeleteScreenshot(imageItem.GetScreenshot(GameEnums.DevicePower.HIGHT));

                if (!string.IsNullOrEmpty(imageItem.GetScreenshot(GameEnums.DevicePower.MEDIUM)))
                    DeleteScreenshot(imageItem.GetScreenshot(GameEnums.DevicePower.MEDIUM));

                if (!string.IsNullOrEmpty(imageItem.GetScreenshot(GameEnums.DevicePower.LOW)))
                    DeleteScreenshot(imageItem.GetScreenshot(GameEnums.DevicePower.LOW));
            }
        }

        public void DeleteScreenshot(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            // Only the user screenshot folder is touched. Defaults fetched from
            // GetScreenshotPath(false) are never deleted here.
            var userPreviewPath = GetLocalPath(Application.persistentDataPath, _gameConfig.GetScreenshotPath(true));

            try
            {
                userPreviewPath = GetLocalPath(userPreviewPath, fileName);
                if (File.Exists(userPreviewPath))
                {
                    File.Delete(userPreviewPath);
                    DebugManager.LogFormat("DeleteScreenshot: File = {0} Path = {1}", fileName, userPreviewPath);
                }
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }
        }

        public void DeleteAsset(ImageModel imageItem)
        {
            // Same location BadAssetImageFile deletes from, built from imageItem.Asset instead of
            // a passed file name.
            var path = GetLocalPath(Application.persistentDataPath, _gameConfig.GetBundlePath());
            path = GetLocalPath(path, _gameConfig.GetImagesBundlePath());
            path = GetLocalPath(path, imageItem.Asset);

            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                    DebugManager.LogFormat("DeleteScreenshot: File = {0} Path = {1}", imageItem.Asset, path);
                }
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }
        }
    }
}
