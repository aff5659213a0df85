using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.Translation;
using OfficeSuite.BrivoVia.Exceptions;
using OfficeSuite.BrivoVia.Serialization;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.BrivoVia.Contracts
{
	/// <summary>
	/// Provide access to the Applications APIs
	/// </summary>
	public class EldaNixsApi : IEldaNixsApi
	{
		private readonly string appId;
		private readonly string translateApiUrl;

		private string deviceId;

		/// <summary>
		/// Initializes a new instance of the <see cref="EldaNixsApi"/> class.
		/// </summary>
		/// <param name="appId">The application ID.</param>
		/// <param name="deviceId">The device ID.</param>
		/// <param name="translateApiBaseUrl">The base URL of the translation API.</param>
		public EldaNixsApi(string appId, string deviceId, string translateApiBaseUrl)
		{
			this.appId = appId;

			// Adds the path with no check for a trailing slash, so a base URL ending in "/" gives
			// "//translate".
			translateApiUrl = translateApiBaseUrl + "/translate";

			// Goes through the settable property, since DeviceId may be replaced later and each
			// request reads the current value.
			DeviceId = deviceId;
		}

		/// <summary>
		/// Get or set the device ID.
		/// </summary>
		public string DeviceId
		{
			get => deviceId;
			set => deviceId = value;
		}

		/// <summary>
		/// Create a document translation request
		/// </summary>
		/// <param name="request"></param>
		/// <param name="ct"></param>
		/// <returns></returns>
		public Task<DocumentTranslationResponse> CreateDocumentRequest(DocumentTranslationRequest request, CancellationToken ct)
			=> PostAsync(GetDocumentsUrl("create-request"), request, BrivoViaJson.Context.DocumentTranslationRequest, BrivoViaJson.Context.DocumentTranslationResponse, ct);

		/// <summary>
		/// Create a document translation request
		/// </summary>
		/// <param name="account"></param>
		/// <param name="token"></param>
		/// <param name="request"></param>
		/// <param name="ct"></param>
		/// <returns></returns>
		public Task<DocumentTranslationResponse> CreateDocumentRequest(string account, string token, DocumentTranslationRequest request, CancellationToken ct)
			=> PostAsync(
				GetDocumentsUrl("create-request"),
				request,
				BrivoViaJson.Context.DocumentTranslationRequest,
				BrivoViaJson.Context.DocumentTranslationResponse,
				ct,
				new Dictionary<string, string>
				{
					{ "account", account },
					{ "tkn", token },
				});

		/// <summary>
		/// Notify the service that the source file has been uploaded
		/// </summary>
		/// <param name="processId"></param>
		/// <param name="ct"></param>
		/// <returns></returns>
		public Task<DocumentTranslationResponse> FileUploaded(string processId, CancellationToken ct)
			=> SendAsync(GetDocumentsUrl("file-uploaded", $"processId={processId}"), BrivoViaJson.Context.DocumentTranslationResponse, ct);

		/// <summary>
		/// Notify the service that the source file has been uploaded
		/// </summary>
		/// <param name="account"></param>
		/// <param name="token"></param>
		/// <param name="processId"></param>
		/// <param name="ct"></param>
		/// <returns></returns>
		public Task<DocumentTranslationResponse> FileUploaded(string account, string token, string processId, CancellationToken ct)
			=> SendAsync(
				GetDocumentsUrl("file-uploaded", $"processId={processId}"),
				BrivoViaJson.Context.DocumentTranslationResponse,
				ct,
				new Dictionary<string, string>
				{
					{ "account", account },
					{ "tkn", token },
				});

		/// <summary>
		/// Query for the status of a translation job
		/// </summary>
		/// <param name="processId"></param>
		/// <param name="ct"></param>
		/// <returns></returns>
		public Task<DocumentTranslationResponse> GetStatus(string processId, CancellationToken ct)
			=> SendAsync(GetDocumentsUrl("get-status", $"processId={processId}"), BrivoViaJson.Context.DocumentTranslationResponse, ct);

		/// <summary>
		/// Query for the status of a translation job
		/// </summary>
		/// <param name="account"></param>
		/// <param name="token"></param>
		/// <param name="processId"></param>
		/// <param name="ct"></param>
		/// <returns></returns>
		public Task<DocumentTranslationResponse> GetStatus(string account, string token, string processId, CancellationToken ct)
			=> SendAsync(
				GetDocumentsUrl("get-status", $"processId={processId}"),
				BrivoViaJson.Context.DocumentTranslationResponse,
				ct,
				new Dictionary<string, string>
				{
					{ "account", account },
					{ "tkn", token },
				});

		/// <summary>
		/// List all supported target languages for a document
		/// </summary>
		/// <param name="sourceExtension"></param>
		/// <param name="ct"></param>
		/// <returns></returns>
		public Task<IDictionary<string, string>> ListDocumentTargetLanguages(string sourceExtension, CancellationToken ct)
			=> SendAsync(GetDocumentsUrl("list-target-languages", $"srcExt={sourceExtension}"), BrivoViaJson.Context.IDictionaryStringString, ct);

		/// <summary>
		/// List all supported target languages for a document
		/// </summary>
		/// <param name="account"></param>
		/// <param name="token"></param>
		/// <param name="sourceExtension"></param>
		/// <param name="ct"></param>
		/// <returns></returns>
		public Task<IDictionary<string, string>> ListDocumentTargetLanguages(string account, string token, string sourceExtension, CancellationToken ct)
			=> SendAsync(
				GetDocumentsUrl("list-target-languages", $"srcExt={sourceExtension}"),
				BrivoViaJson.Context.IDictionaryStringString,
				ct,
				new Dictionary<string, string>
				{
					{ "account", account },
					{ "tkn", token },
				});

		/// <summary>
		/// Translate one or more text to a target language
		/// </summary>
		/// <param name="account"></param>
		/// <param name="token"></param>
		/// <param name="request"></param>
		/// <param name="ct"></param>
		/// <returns></returns>
		/// <remarks>This method sends both account and token.</remarks>
		public Task<TextTranslationResponse> TranslateText(string account, string token, TextTranslationRequest request, CancellationToken ct)
			=> PostAsync(GetTextUrl("translate"), request, BrivoViaJson.Context.TextTranslationRequest, BrivoViaJson.Context.TextTranslationResponse, ct,
							new Dictionary<string, string>
							{
								{ "account", account },
								{ "tkn", token },
							});

		/// <summary>
		/// Get the post length limit in number of characters for text translation
		/// </summary>
		/// <param name="ct"></param>
		/// <returns></returns>
		public Task<IDictionary<string, int>> GetTranslateTextLimit(CancellationToken ct)
			=> SendAsync(GetTextUrl("limit"), BrivoViaJson.Context.IDictionaryStringInt32, ct);

		/// <summary>
		/// List all supported target languages for text
		/// </summary>
		/// <param name="ct"></param>
		/// <returns></returns>
		public Task<IDictionary<string, string>> ListTextTargetLanguages(CancellationToken ct)
			=> SendAsync(GetTextUrl("list-target-languages"), BrivoViaJson.Context.IDictionaryStringString, ct);

		#region Private helpers

		/// <summary>
		/// Hands the whole request to the thread pool, so a caller that blocks on the returned task
		/// does not deadlock on its own synchronization context.
		/// </summary>
		private Task<TResult> SendAsync<TResult>(
			string apiUrl,
			System.Text.Json.Serialization.Metadata.JsonTypeInfo<TResult> jsonTypeInfo,
			CancellationToken cancelationToken,
			IReadOnlyDictionary<string, string> headers = null)
		{
			return Task.Run(async () => await SendCoreAsync<TResult>(apiUrl, jsonTypeInfo, cancelationToken, headers));
		}

		/// <summary>
		/// Every call creates and disposes its own HttpClient, so no headers or state carry over
		/// between calls; the cost is a new connection on each call.
		/// </summary>
		private async Task<TResult> SendCoreAsync<TResult>(
			string apiUrl,
			System.Text.Json.Serialization.Metadata.JsonTypeInfo<TResult> jsonTypeInfo,
			CancellationToken cancelationToken,
			IReadOnlyDictionary<string, string> headers = null)
		{
			// Only an HttpRequestException, which HttpClient throws for a network failure, is
			// mapped to the service's exception types here; a TaskCanceledException from
			// HttpClient passes through unchanged.
			try
			{
				using var httpClient = new HttpClient();
				using var request = new HttpRequestMessage(HttpMethod.Get, apiUrl);
				SetRequestHeaders(request, headers);

				using var response = await httpClient.SendAsync(request, cancelationToken);

				// The status code is never checked; the body is parsed whatever the status, and a
				// non-JSON error page ends as a BadResponseException.
				var responseStr = await response.Content.ReadAsStringAsync();
				var resultObj = ParseResponseObject(responseStr);
				// A server error object is turned into a ServerErrorException before cancellation
				// is checked, so a server error still wins over a late cancellation.
				CheckForServerErrorAndThrow(resultObj);

				cancelationToken.ThrowIfCancellationRequested();

				try
				{
					// Any failure in typed deserialization, not only JsonException, becomes a
					// BadResponseException that carries the raw body.
					return JsonSerializer.Deserialize(responseStr, jsonTypeInfo);
				}
				catch (Exception e)
				{
					throw new BadResponseException(responseStr, e);
				}
			}
			catch (HttpRequestException e)
			{
				// A canceled request surfaces as OperationCanceledException; every other web
				// failure is reported as the server being unavailable.
				if ((e.InnerException as WebException)?.Status == WebExceptionStatus.RequestCanceled)
				{
					throw new OperationCanceledException("Operation was canceled!", e);
				}

				throw new ServerUnavailableException("Server unavailable!", e);
			}
		}

		private JsonObject ParseResponseObject(string responseStr)
		{
			try
			{
				// A body that is valid JSON but not an object, such as an array or the literal
				// null, is rejected here as well as malformed JSON.
				return JsonNode.Parse(responseStr) as JsonObject ?? throw new BadResponseException(responseStr);
			}
			catch (JsonException e)
			{
				throw new BadResponseException(responseStr, e);
			}
		}

		private void CheckForServerErrorAndThrow(JsonObject result)
		{
			// Both keys must be present; a body with only "error" or only "message" is treated as
			// a normal result and deserialized into the expected type.
			if (result.ContainsKey("error") && result.ContainsKey("message"))
			{
				throw new ServerErrorException(JsonSerializer.Deserialize(result, BrivoViaJson.Context.ApplicationsServerError));
			}
		}

		private Task<TResult> PostAsync<TRequest, TResult>(
			string apiUrl,
			TRequest request,
			System.Text.Json.Serialization.Metadata.JsonTypeInfo<TRequest> requestJsonTypeInfo,
			System.Text.Json.Serialization.Metadata.JsonTypeInfo<TResult> responseJsonTypeInfo,
			CancellationToken cancelationToken,
			IReadOnlyDictionary<string, string> headers = null)
		{
			// Same thread-pool hand-off as SendAsync, for POST calls with a JSON body.
			return Task.Run(async () => await PostCoreAsync(apiUrl, request, requestJsonTypeInfo, responseJsonTypeInfo, cancelationToken, headers));
		}

		private async Task<TResult> PostCoreAsync<TRequest, TResult>(
			string apiUrl,
			TRequest request,
			System.Text.Json.Serialization.Metadata.JsonTypeInfo<TRequest> requestJsonTypeInfo,
			System.Text.Json.Serialization.Metadata.JsonTypeInfo<TResult> responseJsonTypeInfo,
			CancellationToken cancelationToken,
			IReadOnlyDictionary<string, string> headers = null)
		{
			// No try block here, so network failures on POST reach the caller as raw HttpClient
			// exceptions instead of the mapped ones.
			using var httpClient = new HttpClient();

			// Headers go on DefaultRequestHeaders, which is only acceptable because this client is
			// created for a single request and then disposed.
			SetRequestHeaders(httpClient, headers);

			var requestJsonStr = JsonSerializer.Serialize(request, requestJsonTypeInfo);
			using var content = new StringContent(requestJsonStr, Encoding.UTF8, "application/json");

			using var response = await httpClient.PostAsync(apiUrl, content, cancelationToken);
			var responseStr = await response.Content.ReadAsStringAsync();

			// Unlike GET, cancellation is checked before the server error check, so a canceled
			// POST never reports a server error.
			cancelationToken.ThrowIfCancellationRequested();

			var resultObj = ParseResponseObject(responseStr);
			CheckForServerErrorAndThrow(resultObj);

			try
			{
				return JsonSerializer.Deserialize(responseStr, responseJsonTypeInfo);
			}
			catch (System.Text.Json.JsonException e)
			{
				// A mismatched POST response raises InvalidOperationException, whereas GET raises
				// BadResponseException, so callers must handle both.
				throw new InvalidOperationException(responseStr, e);
			}
		}

		private void SetRequestHeaders(HttpClient client, IReadOnlyDictionary<string, string> headers)
		{
			SetPrimaryHeaders(client);

			if (headers != null && headers.Count > 0)
			{
				foreach (var header in headers)
				{
					// DefaultRequestHeaders.Add validates names and values, so a null account or
					// token throws here, while the GET path uses TryAddWithoutValidation and skips
					// bad values quietly.
					client.DefaultRequestHeaders.Add(header.Key, header.Value);
				}
			}
		}

		private void SetRequestHeaders(HttpRequestMessage request, IReadOnlyDictionary<string, string> headers)
		{
			SetPrimaryHeaders(request);

			if (headers != null && headers.Count > 0)
			{
				foreach (var header in headers)
				{
					request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
		}

		private void SetPrimaryHeaders(HttpRequestMessage request) // These headers MUST be command on all requests
		{
			// Only GET requests send the accept header; POST relies on the default.
			request.Headers.Add("accept", "application/json");
			request.Headers.Add("app", appId);
			// Add throws when DeviceId is null or fails header validation, so a device ID must be
			// set before any call.
			request.Headers.Add("pushtkn", DeviceId);
		}

		private void SetPrimaryHeaders(HttpClient client) // These headers MUST be command on all requests
		{
			client.DefaultRequestHeaders.Add("app", appId);
			client.DefaultRequestHeaders.Add("pushtkn", DeviceId);
		}

		/// <summary>
		/// Parameters are inserted without escaping, so a processId or extension holding '&amp;',
		/// '#' or spaces changes the query; for example, processId=a&amp;b sends processId=a plus a
		/// separate b.
		/// </summary>
		private string GetDocumentsUrl(string segments, string parameters = null)
		{
			if (parameters != null)
			{
				return $"{translateApiUrl}/documents/{segments}?{parameters}";
			}

			return $"{translateApiUrl}/documents/{segments}";
		}

		private string GetTextUrl(string segments)
			=> $"{translateApiUrl}/text/{segments}";
		#endregion
	}
}
