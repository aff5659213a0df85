/*
 * Sends a GET with the product name and version as a User-Agent product token. On any non-success
 * status it throws HttpRequestException naming the URL, status and reason; otherwise it returns
 * the body as a string.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MiraLor.WebServices
{
	public static class HttpClientExtensions
	{
		public static async Task<string> SendWithUserAgentAsync(this HttpClient httpClient, string requestUrl, string productName, string productVersion)
		{
			var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, requestUrl);
			// ProductInfoHeaderValue throws FormatException when the name or version is not a
			// valid token, for example when it contains spaces.
			var productHeader = new ProductInfoHeaderValue(productName, productVersion);
			httpRequestMessage.Headers.UserAgent.Add(productHeader);
			var httpResponseMessage = await httpClient.SendAsync(httpRequestMessage);

			if (!httpResponseMessage.IsSuccessStatusCode)
			{
				throw new HttpRequestException($"Request to {requestUrl} failed with status code {httpResponseMessage.StatusCode}: {httpResponseMessage.ReasonPhrase}");
			}

			return await httpResponseMessage.Content.ReadAsStringAsync();
		}
	}
}
