/*
 * Hands callers the bytes or audio clip of a game file through a disk cache. GetFileCoroutine
 * reads the cached copy on a worker thread, and a missing, empty or unreadable copy goes to
 * Enqueue, as do CacheFile and GetAudioFile on a miss. Enqueue merges requests for one cache path,
 * StartDownloads takes the next request while slots are free, and DownloadCoroutine fetches,
 * unpacks, writes the cache, calls every waiting callback and starts the next. The queue, request
 * map and counters change only in coroutine and method code, never inside the Task.Run bodies,
 * which touch only their own locals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace Briralix.Ixvatec
{
    /// <summary>
    /// The game's files (bundles, previews, screenshots, music): read from the local cache under the persistent
    /// path, else downloaded from the game server into that cache. Downloads wait in a queue ordered by
    /// priority, at most GameConfig.DownloadQueueCount at once; a file asked for twice is downloaded once.
    /// Compressed files are gzip and are kept unpacked.
    /// </summary>
    public class StorageManager
    {
        /// <summary>
        /// The two leading bytes of every gzip stream (RFC 1952); Unpack tests them to tell packed
        /// data from bytes already unpacked.
        /// </summary>
        private static readonly byte[] GzipMagic = { 0x1f, 0x8b };

        [Inject] private readonly GameConfig _gameConfig;
        [Inject] private readonly GlobalCoroutineManager _globalCoroutineManager;

        /// <summary>
        /// Requests waiting for a free slot; a request leaves this list when its download starts.
        /// </summary>
        private readonly List<DownloadRequest> _queue = new List<DownloadRequest>();
        /// <summary>
        /// Every request that is queued or downloading, keyed by local cache path; an entry stays
        /// until its download finishes, so a second ask during the download joins it.
        /// </summary>
        private readonly Dictionary<string, DownloadRequest> _requests = new Dictionary<string, DownloadRequest>();
        /// <summary>
        /// Running DownloadCoroutines, compared against the limit in StartDownloads and lowered
        /// when one finishes.
        /// </summary>
        private int _activeDownloads;
        /// <summary>
        /// Only ever grows; each new request takes the current value as its Order, so equal
        /// priorities run first come, first served.
        /// </summary>
        private long _requestsCount;

        /// <summary>
        /// One file to fetch; every caller waiting for it is a callback here, and all of them
        /// receive the same bytes, or null.
        /// </summary>
        private sealed class DownloadRequest
        {
            public GameEnums.FileDownloadPriority Priority;
            public long Order;
            public string Path;
            public string FileName;
            public string LocalPath;
            public bool Compressed;
            public readonly List<Action<byte[]>> Callbacks = new List<Action<byte[]>>();
        }

        /// <summary>
        /// Turns an empty path or a thrown exception (logged) into false instead of letting it
        /// reach the caller.
        /// </summary>
        public static bool IsFileExists(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            try
            {
                return File.Exists(path);
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }

            return false;
        }

        /// <summary>The bytes of path/fileName (unpacked), from the cache or the server; null when there are none.</summary>
        public void GetFile(GameEnums.FileDownloadPriority priority, string path, string fileName, bool compressed,
            Action<byte[]> callback)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                // An empty name answers null at once, synchronously, before any coroutine starts.
                Invoke(callback, null);
                return;
            }

            _globalCoroutineManager.StartCoroutine(GetFileCoroutine(priority, path, fileName, compressed, callback));
        }

        /// <summary>Downloads path/fileName into the cache when it is not there yet.</summary>
        public void CacheFile(GameEnums.FileDownloadPriority priority, string path, string fileName, bool compressed)
        {
            // Only the file's existence is checked, not its content; a request already queued is
            // merged and gains no callback.
            if (string.IsNullOrEmpty(fileName) || IsFileExists(GetCachePath(path, fileName)))
                return;

            Enqueue(priority, path, fileName, compressed, null);
        }

        /// <summary>The audio clip of path/fileName, cached first, decoded as GameConfig.AudioType; null on failure.</summary>
        public void GetAudioFile(GameEnums.FileDownloadPriority priority, string path, string fileName, bool compressed,
            Action<AudioClip> callback)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                Invoke(callback, null);
                return;
            }

            // The clip is always decoded from the cache file, never from downloaded bytes, so a
            // miss has to download and write it first.
            var localPath = GetCachePath(path, fileName);
            if (IsFileExists(localPath))
            {
                _globalCoroutineManager.StartCoroutine(LoadAudioClipCoroutine(localPath, fileName, callback));
                return;
            }

            Enqueue(priority, path, fileName, compressed, result =>
            {
                // Loads only when the download produced bytes and the cache file was written;
                // DownloadCoroutine writes it before it calls this callback.
                if (result != null && result.Length > 0 && IsFileExists(localPath))
                    _globalCoroutineManager.StartCoroutine(LoadAudioClipCoroutine(localPath, fileName, callback));
                else
                    Invoke(callback, null);
            });
        }

        private IEnumerator GetFileCoroutine(GameEnums.FileDownloadPriority priority, string path, string fileName,
            bool compressed, Action<byte[]> callback)
        {
            var localPath = GetCachePath(path, fileName);
            if (IsFileExists(localPath))
            {
                byte[] bytes = null;
                // Reading and unpacking run on the thread pool; WaitUntil polls the task each
                // frame, and any exception becomes a null result.
                var task = Task.Run(() =>
                {
                    try
                    {
                        bytes = File.ReadAllBytes(localPath);
                        if (compressed)
                            bytes = Unpack(bytes);
                    }
                    catch (Exception e)
                    {
                        DebugManager.LogException(e);
                        bytes = null;
                    }
                });

                yield return new WaitUntil(() => task.IsCompleted);

                if (bytes != null && bytes.Length > 0)
                {
                    Invoke(callback, bytes);
                    yield break;
                }

                // an empty or broken cached file: drop it and download it again
                DeleteFile(localPath);
            }

            // Reached when the cache file is missing as well as after a bad one was deleted.
            Enqueue(priority, path, fileName, compressed, callback);
        }

        private void Enqueue(GameEnums.FileDownloadPriority priority, string path, string fileName, bool compressed,
            Action<byte[]> callback)
        {
            var localPath = GetCachePath(path, fileName);

            DownloadRequest request;
            // For a duplicate, priority only ever goes up and the callback joins the list; no
            // second download starts. Raising the priority of a request that is already
            // downloading changes nothing.
            if (_requests.TryGetValue(localPath, out request))
            {
                if (priority > request.Priority)
                    request.Priority = priority;
                if (callback != null)
                    request.Callbacks.Add(callback);
                return;
            }

            // Post-increment: the first request gets Order 0, the next 1.
            request = new DownloadRequest
            {
                Priority = priority,
                Order = _requestsCount++,
                Path = path,
                FileName = fileName,
                LocalPath = localPath,
                Compressed = compressed
            };
            if (callback != null)
                request.Callbacks.Add(callback);

            _requests.Add(localPath, request);
            _queue.Add(request);
            // May start this request at once when a slot is free.
            StartDownloads();
        }

        private void StartDownloads()
        {
            // At least one slot, so a zero or negative DownloadQueueCount still lets the queue
            // drain.
            var maxDownloads = Math.Max(1, _gameConfig.DownloadQueueCount);
            while (_activeDownloads < maxDownloads && _queue.Count > 0)
            {
                var next = _queue[0];
                // Linear scan for the highest priority, and the lowest Order among equals: with
                // A(p1,o0), B(p2,o1), C(p2,o2) it picks B.
                foreach (var request in _queue)
                {
                    if (request.Priority > next.Priority
                        || (request.Priority == next.Priority && request.Order < next.Order))
                        next = request;
                }

                _queue.Remove(next);
                _activeDownloads++;
                _globalCoroutineManager.StartCoroutine(DownloadCoroutine(next));
            }
        }

        private IEnumerator DownloadCoroutine(DownloadRequest request)
        {
            byte[] data = null;
            var url = GetServerUrl(request.Path, request.FileName);

            UnityWebRequest www = null;
            try
            {
                www = UnityWebRequest.Get(url);
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }

            if (www != null)
            {
                // Suspends the coroutine until the request completes; on a network or HTTP error
                // data stays null.
                yield return www.SendWebRequest();

                try
                {
                    if (!www.isNetworkError && !www.isHttpError && www.downloadHandler != null)
                        data = www.downloadHandler.data;
                    else
                        DebugManager.LogWarningFormat("Download failed: {0} ({1})", url, www.error);
                }
                catch (Exception e)
                {
                    DebugManager.LogException(e);
                }

                // Disposed once the data has been copied out, including after a failed request.
                www.Dispose();
            }

            if (data != null && data.Length > 0)
            {
                var compressed = request.Compressed;
                var localPath = request.LocalPath;
                // Unpacking and writing run off the main thread; data is replaced by the unpacked
                // bytes, so callbacks receive what the cache holds. If the write throws, callbacks
                // get null although the download succeeded.
                var task = Task.Run(() =>
                {
                    try
                    {
                        if (compressed)
                            data = Unpack(data);
                        if (data != null && data.Length > 0)
                            WriteFile(localPath, data);
                    }
                    catch (Exception e)
                    {
                        DebugManager.LogException(e);
                        data = null;
                    }
                });

                yield return new WaitUntil(() => task.IsCompleted);
            }

            // An empty result counts as no file, so callers only ever see null or non-empty bytes.
            if (data != null && data.Length == 0)
                data = null;

            // Bookkeeping happens before the callbacks run, so a callback that asks for the same
            // file again starts a fresh request (or finds the new cache file) instead of joining
            // this finished one.
            _activeDownloads--;
            _requests.Remove(request.LocalPath);

            // Each call goes through Invoke, so one throwing callback does not keep the others
            // from running.
            foreach (var callback in request.Callbacks)
            {
                Invoke(callback, data);
            }

            // Fills the slot this download freed.
            StartDownloads();
        }

        private IEnumerator LoadAudioClipCoroutine(string localPath, string fileName, Action<AudioClip> callback)
        {
            AudioClip clip = null;

            UnityWebRequest www = null;
            try
            {
                // The cached file is read through a web request built from FilePrefix and the
                // local path, then decoded as AudioType.
                www = UnityWebRequestMultimedia.GetAudioClip(_gameConfig.FilePrefix + localPath, _gameConfig.AudioType);
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }

            if (www != null)
            {
                yield return www.SendWebRequest();

                try
                {
                    if (!www.isNetworkError && !www.isHttpError)
                    {
                        clip = DownloadHandlerAudioClip.GetContent(www);
                        if (clip != null)
                            clip.name = fileName;
                    }
                    else
                    {
                        DebugManager.LogWarningFormat("Audio load failed: {0} ({1})", localPath, www.error);
                    }
                }
                catch (Exception e)
                {
                    DebugManager.LogException(e);
                }

                www.Dispose();
            }

            // The callback gets null after any failure, whether the request could not be built, it
            // returned an error, or decoding threw.
            Invoke(callback, clip);
        }

        private static string GetCachePath(string path, string fileName)
        {
            return Path.Combine(Application.persistentDataPath, path ?? string.Empty, fileName);
        }

        private string GetServerUrl(string path, string fileName)
        {
            // A server set at run time takes precedence over the configured default.
            var server = RuntimeGameConfig.Server;
            if (string.IsNullOrEmpty(server))
                server = _gameConfig.DefaultServer;

            var url = (server ?? string.Empty).TrimEnd('/');
            // Backslashes become slashes and empty segments are dropped; each segment is escaped
            // on its own. Example: server "S/", path "a\b", file "c d.png" gives
            // "S/a/b/c%20d.png".
            var relative = ((path ?? string.Empty) + "/" + fileName).Replace('\\', '/');
            foreach (var segment in relative.Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries))
            {
                url += "/" + Uri.EscapeDataString(segment);
            }

            return url;
        }

        /// <summary>Gzip data unpacked; anything else (a file cached already unpacked) as it is.</summary>
        private static byte[] Unpack(byte[] bytes)
        {
            // Fewer than two bytes or a different header comes back unchanged (the same array),
            // which is how a cache file already unpacked still reads with compressed set.
            if (bytes == null || bytes.Length < GzipMagic.Length || bytes[0] != GzipMagic[0] || bytes[1] != GzipMagic[1])
                return bytes;

            using (var input = new MemoryStream(bytes))
            using (var gzip = new GZipStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                // The whole stream is decompressed into memory.
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }

        private static void WriteFile(string localPath, byte[] data)
        {
            var directory = Path.GetDirectoryName(localPath);
            // Parent folders are created before the temporary file is written.
            if (!string.IsNullOrEmpty(directory))
                FileManager.CreateDirectory(directory);

            // written beside and moved in, so that a half-written file is never taken for a cached one
            var tempPath = localPath + ".download";
            File.WriteAllBytes(tempPath, data);
            // File.Move throws when the target exists, so an older copy is removed first.
            if (File.Exists(localPath))
                File.Delete(localPath);
            File.Move(tempPath, localPath);
        }

        /// <summary>
        /// Errors are logged, not thrown, so a failed delete still lets the download go ahead.
        /// </summary>
        private static void DeleteFile(string localPath)
        {
            try
            {
                if (File.Exists(localPath))
                    File.Delete(localPath);
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }
        }

        /// <summary>
        /// A null callback is ignored; exceptions from the callback are logged and not rethrown, so
        /// the caller's loop and the download queue keep running.
        /// </summary>
        private static void Invoke<T>(Action<T> callback, T result)
        {
            if (callback == null)
                return;

            try
            {
                callback(result);
            }
            catch (Exception e)
            {
                DebugManager.LogException(e);
            }
        }
    }
}
