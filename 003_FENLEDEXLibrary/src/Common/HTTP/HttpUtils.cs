/*
 * Sends blocking GET, POST and DELETE requests, and turns each outcome into a response or null, so
 * callers check for non-null and IsSuccessStatusCode. Overloads without a client parameter share
 * one static HttpClient that does not follow redirects and times out after 30 seconds. The others
 * use a client the caller owns, which CancelPendingRequests can abort. Each request method checks
 * its arguments, builds and disposes one request message, and logs the URI and the status.
 * Failures map the same way everywhere: cancellation or timeout becomes a synthetic 408, a
 * transport error a synthetic 404, and anything else a logged null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Library.Common.HTTP
{
	public static class HttpUtils
	{
		/// <summary>
		/// Seconds; applied once to the shared client in the static constructor.
		/// </summary>
		public const int DefaultTimeout = 30;

		/// <summary>
		/// Used by every overload that has no HttpClient parameter, so all of them share its
		/// connections, timeout and redirect setting.
		/// </summary>
		private static readonly HttpClient _httpClient;

		static HttpUtils()
		{
			// Redirects are not followed, so a 3xx response reaches the caller as is, and
			// IsSuccessStatusCode is false for it.
			_httpClient = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
			// Set here, before any request, because HttpClient rejects a Timeout change after its
			// first send. When the time elapses, SendAsync throws TaskCanceledException, which is
			// reported as 408.
			_httpClient.Timeout = TimeSpan.FromSeconds(DefaultTimeout);
		}

		#region public static HttpResponseMessage HttpGetRequest(Uri uri, AuthenticationHeaderValue authHeaderValue)

		/// <summary>
		/// HTTP GETリクエストを実行する.
		/// </summary>
		/// <returns>
		/// HTTP GETリクエストの結果
		/// httpResponseMessageがnullでない && httpResponseMessage.IsSuccessStatusCodeで成功を判定する
		/// </returns>
		public static HttpResponseMessage HttpGetRequest(Uri uri, AuthenticationHeaderValue authHeaderValue = null)
		{
			// Stays null when uri is null or when an exception other than the two mapped types is
			// thrown.
			HttpResponseMessage httpResponseMessage = null;
			if (uri == null)
				return httpResponseMessage;

			try
			{
				// The request is disposed on exit; the returned response is not, so disposing it
				// is left to the caller.
				using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, uri))
				{
					if (authHeaderValue != null)
						httpRequestMessage.Headers.Authorization = authHeaderValue;
					DebugLog.Info(null, "HTTP GET Request (URI : " + uri + ")");
					// GetAwaiter().GetResult() blocks the calling thread and rethrows the original
					// exception rather than an AggregateException, which lets the typed catch
					// blocks below match.
					httpResponseMessage = _httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
					DebugLog.Info(null, "HTTP GET Response (Status : " + httpResponseMessage.StatusCode + ")");
				}
			}
			catch (TaskCanceledException e)
			{
				DebugLog.Error(null, e);
				// Covers both the 30-second timeout and explicit cancellation; the synthetic
				// response has only the 408 status and no content.
				httpResponseMessage = new HttpResponseMessage(HttpStatusCode.RequestTimeout);
			}
			catch (HttpRequestException e)
			{
				DebugLog.Error(null, e);
				// Connection-level failures such as DNS or refused connections; this 404 is made
				// locally, so by status alone it looks the same as a 404 sent by a server.
				httpResponseMessage = new HttpResponseMessage(HttpStatusCode.NotFound);
			}
			catch (Exception e)
			{
				// Any other exception is only logged, and the method returns null.
				DebugLog.Error(null, e);
			}
			return httpResponseMessage;
		}
		#endregion

		#region public static HttpResponseMessage HttpGetRequest(HttpClient httpClient, Uri uri, AuthenticationHeaderValue authHeaderValue, CancellationToken cancellationToken)

		/// <summary>
		/// HTTP GETリクエストを実行する.
		/// </summary>
		/// <returns>
		/// HTTP GETリクエストの結果
		/// httpResponseMessageがnullでない && httpResponseMessage.IsSuccessStatusCodeで成功を判定する
		/// </returns>
		public static HttpResponseMessage HttpGetRequest(HttpClient httpClient, Uri uri, AuthenticationHeaderValue authHeaderValue, System.Threading.CancellationToken cancellationToken)
		{
			HttpResponseMessage httpResponseMessage = null;
			// With a caller-supplied client, that client's own Timeout and handler apply, not the
			// shared 30-second, no-redirect settings.
			if (httpClient == null)
				return httpResponseMessage;
			if (uri == null)
				return httpResponseMessage;

			try
			{
				using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, uri))
				{
					if (authHeaderValue != null)
						httpRequestMessage.Headers.Authorization = authHeaderValue;
					DebugLog.Info(null, "HTTP GET Request (URI : " + uri + ")");
					// The token cancels only this request; cancelling it ends in the 408 branch,
					// the same as a timeout.
					httpResponseMessage = httpClient.SendAsync(httpRequestMessage, cancellationToken).GetAwaiter().GetResult();
					DebugLog.Info(null, "HTTP GET Response (Status : " + httpResponseMessage.StatusCode + ")");
				}
			}
			catch (TaskCanceledException e)
			{
				DebugLog.Error(null, e);
				httpResponseMessage = new HttpResponseMessage(HttpStatusCode.RequestTimeout);
			}
			catch (HttpRequestException e)
			{
				DebugLog.Error(null, e);
				httpResponseMessage = new HttpResponseMessage(HttpStatusCode.NotFound);
			}
			catch (Exception e)
			{
				DebugLog.Error(null, e);
			}
			return httpResponseMessage;
		}
		#endregion

		#region public static HttpResponseMessage HttpPostRequest(Uri uri, IList<object> headers, HttpContent content)

		/// <summary>
		/// HTTP POSTリクエストを実行する.
		/// </summary>
		/// <returns>
		/// HTTP POSTリクエストの結果
		/// httpResponseMessageがnullでない && httpResponseMessage.IsSuccessStatusCodeで成功を判定する
		/// </returns>
		public static HttpResponseMessage HttpPostRequest(Uri uri, IList<object> headers, HttpContent content)
		{
			HttpResponseMessage httpResponseMessage = null;
			if (uri == null)
				return httpResponseMessage;

			try
			{
				using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, uri))
				{
					// Applies only the header objects SetRequestHeaders recognises; a null list
					// adds nothing.
					SetRequestHeaders(httpRequestMessage.Headers, headers);
					// Disposing the request at the end of the using block also disposes attached
					// content, so the caller's HttpContent cannot be sent again.
					if (content != null)
						httpRequestMessage.Content = content;
					DebugLog.Info(null, "HTTP POST Request (URI : " + uri + ")");
					httpResponseMessage = _httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
					DebugLog.Info(null, "HTTP POST Response (Status : " + httpResponseMessage.StatusCode + ")");
				}
			}
			catch (TaskCanceledException e)
			{
				DebugLog.Error(null, e);
				httpResponseMessage = new HttpResponseMessage(HttpStatusCode.RequestTimeout);
			}
			catch (HttpRequestException e)
			{
				DebugLog.Error(null, e);
				httpResponseMessage = new HttpResponseMessage(HttpStatusCode.NotFound);
			}
			catch (Exception e)
			{
				DebugLog.Error(null, e);
			}
			return httpResponseMessage;
		}
		#endregion

		#region public static HttpResponseMessage HttpPostRequestNoAuthentiation(HttpClient httpClient, Uri uri, Dictionary<string, string> headerDict, HttpContent content)

		/// <summary>
		/// 認証なしPOSTリクエストを実行する.
		/// </summary>
		/// <returns>
		/// HTTP POSTリクエストの結果
		/// httpResponseMessageがnullでない && httpResponseMessage.IsSuccessStatusCodeで成功を判定する
		/// </returns>
		public static HttpResponseMessage HttpPostRequestNoAuthentiation(HttpClient httpClient, Uri uri, Dictionary<string, string> headerDict, HttpContent content = null)
		{
			HttpResponseMessage httpResponseMessage = null;
			if (httpClient == null)
				return httpResponseMessage;
			if (uri == null)
				return httpResponseMessage;

			try
			{
				using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, uri))
				{
					// A null headerDict throws here and ends in the general catch, returning null.
					// Headers.Add validates each name and value, so a content header such as
					// Content-Type, or a malformed value, also ends in null.
					foreach (var pair in headerDict)
					{
						httpRequestMessage.Headers.Add(pair.Key, pair.Value);
					}

					if (content != null)
						httpRequestMessage.Content = content;
					DebugLog.Info(null, "HTTP POST Request (URI : " + uri + ")");
					// No cancellation token is passed, so only the client's own timeout or
					// CancelPendingRequests can stop this call early.
					httpResponseMessage = httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
					DebugLog.Info(null, "HTTP POST Response (Status : " + httpResponseMessage.StatusCode + ")");
				}
			}
			catch (TaskCanceledException e)
			{
				DebugLog.Error(null, e);
				httpResponseMessage = new HttpResponseMessage(HttpStatusCode.RequestTimeout);
			}
			catch (HttpRequestException e)
			{
				DebugLog.Error(null, e);
				httpResponseMessage = new HttpResponseMessage(HttpStatusCode.NotFound);
			}
			catch (Exception e)
			{
				DebugLog.Error(null, e);
			}
			return httpResponseMessage;
		}
		#endregion

		#region  public static HttpResponseMessage HttpDeleteRequest(Uri uri, AuthenticationHeaderValue authHeaderValue)

		/// <summary>
		/// HTTP DELETEメソッド
		/// Web APIからのリソース削除
		/// </summary>
		/// <returns>
		/// HTTP DELETEリクエストの結果
		/// httpResponseMessageがnullでない && httpResponseMessage.IsSuccessStatusCodeで成功を判定する
		/// </returns>
		public static HttpResponseMessage HttpDeleteRequest(Uri uri, AuthenticationHeaderValue authHeaderValue)
		{
			HttpResponseMessage httpResponseMessage = null;
			if (uri == null)
				return httpResponseMessage;

			try
			{
				using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Delete, uri))
				{
					if (authHeaderValue != null)
						httpRequestMessage.Headers.Authorization = authHeaderValue;
					DebugLog.Info(null, "HTTP DELETE Request (URI : " + uri + ")");
					// Goes through the shared client, so the 30-second timeout and the no-redirect
					// rule apply here too.
					httpResponseMessage = _httpClient.SendAsync(httpRequestMessage).GetAwaiter().GetResult();
					DebugLog.Info(null, "HTTP DELETE Response (Status : " + httpResponseMessage.StatusCode + ")");
				}
			}
			catch (TaskCanceledException e)
			{
				DebugLog.Error(null, e);
				httpResponseMessage = new HttpResponseMessage(HttpStatusCode.RequestTimeout);
			}
			catch (HttpRequestException e)
			{
				DebugLog.Error(null, e);
				httpResponseMessage = new HttpResponseMessage(HttpStatusCode.NotFound);
			}
			catch (Exception e)
			{
				DebugLog.Error(null, e);
			}
			return httpResponseMessage;
		}
		#endregion

		#region public static void CancelPendingRequests(HttpClient httpClient)

		/// <summary>
		/// 通信を中断する.
		/// </summary>
		public static void CancelPendingRequests(HttpClient httpClient)
		{
			// The shared static client is private, so only requests on caller-owned clients can be
			// aborted this way.
			if (httpClient == null)
				return;
			DebugLog.Info(null, "Cancel Pending HTTP Request");
			// Aborts every request in flight on this client; each blocked call then returns a
			// synthetic 408.
			httpClient.CancelPendingRequests();
		}

		#endregion

		#region private static void SetRequestHeaders(HttpRequestHeaders requestHeaders, IList<object> headers)

		/// <summary>
		/// リクエストヘッダを設定する.
		/// </summary>
		private static void SetRequestHeaders(HttpRequestHeaders requestHeaders, IList<object> headers)
		{
			if (headers != null)
			{
				foreach (var header in headers)
				{
					// Headers are told apart by runtime type. UserAgent values accumulate in list
					// order, a later AuthenticationHeaderValue replaces an earlier one, and any
					// other object is skipped without notice.
					if (header is ProductInfoHeaderValue)
					{
						requestHeaders.UserAgent.Add(header as ProductInfoHeaderValue);
					}
					else if (header is AuthenticationHeaderValue)
					{
						requestHeaders.Authorization = header as AuthenticationHeaderValue;
					}
				}
			}
		}
		#endregion
	}
}
