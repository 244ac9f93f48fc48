/*
 * Wraps UnityWebRequest GET calls in coroutines that give the caller a string, raw bytes or a
 * deserialized JSON object. The typed variants all go through a private core coroutine, which logs
 * the URL and applies an optional timeout. It hands the download handler and response headers to
 * an inner delegate only on success, then disposes the request. Each typed wrapper then calls its
 * own callback with the value it captured, or with null when the request or conversion failed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.Networking;

namespace Briralix
{
	public static class NetworkManager
	{
		public static IEnumerator GetRequestCoroutine(string url, Action<string> callback)
		{
			// On a network or HTTP error the error is logged and the callback gets this empty
			// string.
			string result = string.Empty;
			using (UnityWebRequest www = UnityWebRequest.Get(url))
			{
				yield return www.SendWebRequest();
				if (!www.isNetworkError && !www.isHttpError)
				{
					result = www.downloadHandler.text;
				}
				else
				{
					DebugManager.Log(www.error);
				}
			}
			callback(result);
			yield break;
		}

		public static IEnumerator GetFileRequestCoroutine(string url, Action<byte[]> callback, int timeout = 10)
		{
			byte[] result = null;
			yield return NetworkManager.GetRequestCoroutine(url, delegate(DownloadHandler downloadHandler, Dictionary<string, string> headers)
			{
				bool hasCharset = false;
				string contentTypeString = string.Empty;
				// A Content-Type that mentions charset, in any letter case, marks a text response.
				// It is rejected and the result stays null.
				if (headers.TryGetValue("Content-Type", out contentTypeString) && contentTypeString.ToLower().Contains("charset"))
				{
					hasCharset = true;
				}
				if (!hasCharset)
				{
					result = downloadHandler.data;
					return;
				}
				DebugManager.LogErrorFormat("GetFileRequestCoroutine -> ContentTypeError -> url = {0}\r\n{1}", new object[]
				{
					url,
					"Content-Type = charset"
				});
			}, timeout, true);
			if (callback != null)
			{
				callback(result);
			}
			yield break;
		}

		public static IEnumerator GetRequestCoroutine<T>(string url, Action<T> callback, int timeout = -1, bool ignoreErrors = true) where T : class
		{
			T result = default(T);
			yield return NetworkManager.GetRequestCoroutine(url, delegate(DownloadHandler downloadHandler, Dictionary<string, string> _)
			{
				try
				{
					// This handler marks every serializer error as handled, so malformed fields
					// are skipped and a partly filled object is returned rather than an exception.
					if (ignoreErrors)
					{
						JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
						jsonSerializerSettings.Error = delegate(object se, Newtonsoft.Json.Serialization.ErrorEventArgs ev)
						{
							ev.ErrorContext.Handled = true;
						};
						result = JsonConvert.DeserializeObject<T>(downloadHandler.text, jsonSerializerSettings);
					}
					else
					{
						result = JsonConvert.DeserializeObject<T>(downloadHandler.text);
					}
				}
				catch (Exception ex)
				{
					DebugManager.LogErrorFormat("GetRequestCoroutine -> DeserializeError -> url = {0}", new object[]
					{
						url
					});
					DebugManager.LogException(ex);
				}
			}, timeout, false);
			if (callback != null)
			{
				callback(result);
			}
			yield break;
		}

		private static IEnumerator GetRequestCoroutine(string url, Action<DownloadHandler, Dictionary<string, string>> callback, int timeout = -1, bool waitFrameBeforeDispose = false)
		{
			UnityWebRequest www = UnityWebRequest.Get(url);
			// Zero or negative values leave UnityWebRequest's own timeout setting unchanged.
			if (timeout > 0)
			{
				www.timeout = timeout;
			}
			DebugManager.LogFormat("GetRequestCoroutine: {0}", new object[]
			{
				url
			});
			yield return www.SendWebRequest();
			if (www.isNetworkError || www.isHttpError)
			{
				DebugManager.LogErrorFormat("GetRequestCoroutine -> NetworkError -> url = {0}\r\n{1}", new object[]
				{
					url,
					www.error
				});
			}
			else if (callback != null)
			{
				// The callback runs synchronously here, before Dispose, so it can read the
				// handler's data safely.
				callback(www.downloadHandler, www.GetResponseHeaders());
			}
			if (waitFrameBeforeDispose)
			{
				yield return null;
			}
			www.Dispose();
			yield break;
		}
	}
}
