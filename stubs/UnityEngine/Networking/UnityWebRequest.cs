// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityWebRequestAsyncOperation (Unity engine): GET over HttpClient or from files, run on a background task and finished on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Stubs;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress = 0,
            Success = 1,
            ConnectionError = 2,
            ProtocolError = 3,
            DataProcessingError = 4,
        }

        public const string kHttpVerbGET = "GET";

        private const int MaxWaitSeconds = 100;

        private static readonly HttpClient _client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private static readonly List<UnityWebRequest> _running = new List<UnityWebRequest>();

        private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private Dictionary<string, string> _responseHeaders;
        private UnityWebRequestAsyncOperation _operation;
        private Task _task;
        private int _sentFrame;
        private bool _disposed;
        // Written by the background task, read on the main thread once it has finished.
        private long _taskCode;
        private byte[] _taskData;
        private string _taskError;
        private Result _taskResult;
        private Dictionary<string, string> _taskHeaders;

        static UnityWebRequest()
        {
            Engine.OnFrame += FinishCompleted;
            Engine.OnReset += () =>
            {
                foreach (UnityWebRequest request in _running.ToArray())
                {
                    request._cancel.Cancel();
                }
                _running.Clear();
            };
        }

        internal UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer());
        }

        public string url { get; set; }

        public string method { get; set; }

        // Seconds; 0 waits for ever.
        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public long responseCode { get; private set; }

        public Result result { get; private set; } = Result.InProgress;

        public bool isDone { get; private set; }

        // Null on success; the failure's text otherwise.
        public string error { get; private set; }

        public bool isNetworkError
        {
            get { return result == Result.ConnectionError || result == Result.DataProcessingError; }
        }

        public bool isHttpError
        {
            get { return result == Result.ProtocolError; }
        }

        public float downloadProgress
        {
            // Reads 0 for the whole time the task runs and jumps to 1 once the request finishes,
            // because the body is handed over all at once. Unity reports the fraction received
            // while the download is in progress.
            get { return isDone ? 1f : _task == null ? -1f : 0f; }
        }

        public void SetRequestHeader(string name, string value)
        {
            _requestHeaders[name] = value;
        }

        // Response headers (an empty set for files); null before the response.
        public Dictionary<string, string> GetResponseHeaders()
        {
            return _responseHeaders;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be changed or resent");
            }
            _operation = new UnityWebRequestAsyncOperation(this);
            _sentFrame = Engine.InFrame ? Engine.Frame : Engine.Frame + 1;
            string target = url ?? "";
            CancellationToken token = _cancel.Token;
            _task = Task.Run(() => Fetch(target, token));
            _running.Add(this);
            return _operation;
        }

        private async Task Fetch(string target, CancellationToken token)
        {
            _taskHeaders = new Dictionary<string, string>();
            try
            {
                if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    await FetchHttp(target, token);
                }
                else
                {
                    FetchFile(target);
                }
            }
            catch (Exception e) when (e is OperationCanceledException && !_disposed)
            {
                _taskResult = Result.ConnectionError;
                _taskError = "Request timeout";
            }
            catch (Exception)
            {
                _taskResult = Result.ConnectionError;
                _taskError = "Cannot connect to destination host";
            }
        }

        private async Task FetchHttp(string target, CancellationToken token)
        {
            using (CancellationTokenSource limit = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                // A timeout of 0 still gives up after MaxWaitSeconds in this stub, whereas Unity
                // sets no time limit on a request whose timeout is 0.
                limit.CancelAfter(TimeSpan.FromSeconds(timeout > 0 ? timeout : MaxWaitSeconds));
                using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), target))
                {
                    foreach (KeyValuePair<string, string> header in _requestHeaders)
                    {
                        message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    using (HttpResponseMessage response = await _client.SendAsync(message, limit.Token))
                    {
                        _taskData = await response.Content.ReadAsByteArrayAsync(limit.Token);
                        _taskCode = (long)response.StatusCode;
                        foreach (var header in response.Headers.Concat(response.Content.Headers))
                        {
                            _taskHeaders[header.Key] = string.Join(", ", header.Value);
                        }
                        if (_taskCode >= 400)
                        {
                            _taskResult = Result.ProtocolError;
                            _taskError = "HTTP/" + response.Version.ToString(2) + " " + _taskCode + " " + response.ReasonPhrase;
                        }
                        else
                        {
                            _taskResult = Result.Success;
                        }
                    }
                }
            }
        }

        // file:// URLs and plain paths: the file's bytes; a missing file fails as an unreachable host.
        private void FetchFile(string target)
        {
            string path = target;
            if (target.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                Uri uri;
                path = Uri.TryCreate(target, UriKind.Absolute, out uri) && uri.IsFile
                    ? uri.LocalPath
                    : target.Substring(target.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? 7 : 5);
            }
            else if (target.Contains("://"))
            {
                _taskResult = Result.ConnectionError;
                _taskError = "Unsupported Protocol";
                return;
            }
            _taskData = File.ReadAllBytes(path);
            _taskCode = 200;
            _taskResult = Result.Success;
        }

        // Each request sent before this frame finishes now: frames are simulated and run far faster than a network,
        // so the frame waits for the background task (bounded by the request's timeout) to keep runs repeatable.
        private static void FinishCompleted()
        {
            foreach (UnityWebRequest request in _running.ToArray())
            {
                if (request._disposed)
                {
                    _running.Remove(request);
                }
                else if (Engine.Frame > request._sentFrame)
                {
                    _running.Remove(request);
                    int limit = request.timeout > 0 ? request.timeout : MaxWaitSeconds;
                    bool finished = request._task.Wait(TimeSpan.FromSeconds(limit + 1));
                    if (!finished)
                    {
                        request._cancel.Cancel();
                    }
                    request.Finish(finished);
                }
            }
        }

        private void Finish(bool finished)
        {
            responseCode = finished ? _taskCode : 0;
            result = finished ? _taskResult : Result.ConnectionError;
            error = result == Result.Success ? null : finished ? _taskError : "Request timeout";
            _responseHeaders = finished ? _taskHeaders : new Dictionary<string, string>();
            if (downloadHandler != null)
            {
                downloadHandler.Receive(finished ? _taskData : null, this);
            }
            isDone = true;
            StubLog.Record("Net", (method ?? kHttpVerbGET) + " " + url + " -> " + responseCode + (error != null ? " (" + error + ")" : ""));
            _operation.SetDone();
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            _cancel.Cancel();
            _running.Remove(this);
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType));
        }
    }
}
