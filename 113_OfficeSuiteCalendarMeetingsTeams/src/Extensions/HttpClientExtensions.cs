using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using OfficeSuite.Calendar.Meetings.Teams.Authentication;
using OfficeSuite.Calendar.Meetings.Teams.Settings;

namespace OfficeSuite.Calendar.Meetings.Teams.Extensions
{
    /// <summary>
    /// Extension helpers that build each request by hand so per-call headers can be added, and send
    /// with no cancellation token.
    /// </summary>
    internal static class HttpClientExtensions
    {
        public static Task Authenticate(this HttpClient client, IAuthenticator authenticator, IUserAccountData teamsUserAccount, string resourceUri)
        {
            // A null account or one with an empty Id uses the authenticator's default
            // authorization; otherwise the account-specific overload is used with the resource.
            if (teamsUserAccount == null || string.IsNullOrEmpty(teamsUserAccount.Id))
            {
                return authenticator.AddAuthorization(client);
            }
            else
            {
                return authenticator.AddAuthorization(client, teamsUserAccount, resourceUri);
            }
        }

        /// <summary>
        /// Adds all headers from a NameValueCollection to an HttpRequestMessage header
        /// </summary>
        /// <param name="request"></param>
        /// <param name="headers"></param>
        public static void AddCustomHeaders(this HttpRequestMessage request, NameValueCollection headers)
        {
            // Only request is checked here; a null headers collection is treated as nothing to
            // add.
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (headers == null)
            {
                return;
            }

            // NameValueCollection.Get joins several values stored under one key into a single
            // comma-separated string, so each key is added once.
            foreach (var headerKey in headers.AllKeys)
            {
                // Headers.Add throws for content headers such as Content-Type, and for a key that
                // is already present but allows only one value.
                request.Headers.Add(headerKey, headers.Get(headerKey));
            }
        }

        /// <summary>
        /// Sends a POST request as an asynchronous operation with the JSON encoding set in the request content.
        /// </summary>
        public static Task<HttpResponseMessage> PostAsJsonAsync<T>(this HttpClient client, string requestUri, T value, NameValueCollection headers = null)
        {
            // RelativeOrAbsolute accepts a relative path, which only works when the client has a
            // BaseAddress.
            return PostAsJsonAsync(client, new Uri(requestUri, UriKind.RelativeOrAbsolute), value, headers);
        }

        /// <summary>
        /// Sends a POST request as an asynchronous operation with the JSON encoding set in the request content.
        /// </summary>
        public static async Task<HttpResponseMessage> PostAsJsonAsync<T>(this HttpClient client, Uri requestUri, T value, NameValueCollection headers = null)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            // The body is built before the request so the same JSON settings apply to POST and
            // PATCH.
            var content = GetFormattedContent(value);

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, requestUri)
            {
                Content = content
            };

            // Custom headers are added after the content is attached, but they go on the request
            // headers, not the content headers.
            requestMessage.AddCustomHeaders(headers);

            // CancellationToken.None means the call can only end by completion, failure or the
            // client's own Timeout.
            var response = await client.SendAsync(requestMessage, CancellationToken.None)
                .ConfigureAwait(continueOnCapturedContext: false);
            return response;
        }

        /// <summary>
        /// Sends a Patch request as an asynchronous operation with the JSON encoding set in the request content.
        /// </summary>
        public static async Task<HttpResponseMessage> PatchAsJsonAsync<T>(this HttpClient client, Uri requestUri, T value, NameValueCollection headers = null)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            var content = GetFormattedContent(value);

            // PATCH is built from its method string, the same way as the other verbs, so all of
            // them share one send path.
            var requestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), requestUri)
            {
                Content = content
            };

            requestMessage.AddCustomHeaders(headers);

            // ConfigureAwait(false) lets the continuation run on any thread, unlike the GET and
            // DELETE versions, which resume on the captured context.
            var response = await client.SendAsync(requestMessage, CancellationToken.None).ConfigureAwait(continueOnCapturedContext: false);
            return response;
        }

        /// <summary>
        /// Sends a GET request as an async operation with the given custom headers.
        /// </summary>
        public static Task<HttpResponseMessage> GetAsync(this HttpClient client, string requestUri, NameValueCollection headers = null)
        {
            return client.GetAsync(new Uri(requestUri, UriKind.RelativeOrAbsolute), headers);
        }

        /// <summary>
        /// Sends a GET request as an async operation with the given custom headers.
        /// </summary>
        public static async Task<HttpResponseMessage> GetAsync(this HttpClient client, Uri requestUri, NameValueCollection headers = null)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            var requestMessage = new HttpRequestMessage(HttpMethod.Get, requestUri);

            requestMessage.AddCustomHeaders(headers);

            // ResponseContentRead waits until the whole body is buffered before the task
            // completes.
            var response = await client.SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead,
                CancellationToken.None);
            return response;
        }

        /// <summary>
        /// Sends a DELETE request as an async operation with the given custom headers.
        /// </summary>
        public static Task<HttpResponseMessage> DeleteAsync(this HttpClient client, string requestUri, NameValueCollection headers = null)
        {
            return client.DeleteAsync(new Uri(requestUri, UriKind.RelativeOrAbsolute), headers);
        }

        /// <summary>
        /// Sends a DELETE request as an async operation with the given custom headers.
        /// </summary>
        public static async Task<HttpResponseMessage> DeleteAsync(this HttpClient client, Uri requestUri, NameValueCollection headers = null)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, requestUri);

            requestMessage.AddCustomHeaders(headers);

            var response = await client.SendAsync(requestMessage, CancellationToken.None);
            return response;
        }

        /// <summary>
        /// Get Json formatted content
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="rawContent"></param>
        /// <returns>Json formatted content</returns>
        private static ObjectContent<T> GetFormattedContent<T>(T rawContent)
        {
            // A new formatter is made for every call; IgnoreSerializableAttribute = true makes
            // Json.NET serialize public members even on types marked [Serializable], rather than
            // private fields.
            var jsonFormatter = new JsonMediaTypeFormatter
            {
                UseDataContractJsonSerializer = false,
                SerializerSettings = new JsonSerializerSettings
                {
                    ContractResolver = new DefaultContractResolver
                    {
                        IgnoreSerializableAttribute = true
                    }
                }
            };
            // DefaultMediaType sets the request Content-Type to application/json.
            var content = new ObjectContent<T>(rawContent, jsonFormatter, JsonMediaTypeFormatter.DefaultMediaType);
            return content;
        }
    }
}
