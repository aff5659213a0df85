/*
 * Fetches an .appinstaller document over HTTP and parses it into an AppInstaller. The call fails
 * on a certificate error, an error status or a wrong content type. Each call creates its own
 * handler and client and disposes of both when it returns.
 */
using System.IO;
using System.Net.Http.Headers;

namespace QuareFen.Windows.Packages;

public class AppInstallerDownloader : IAppInstallerDownloader
{
	private readonly string userAgent;

	public AppInstallerDownloader(string userAgent)
	{
		this.userAgent = userAgent;
	}
	
	public async Task<AppInstaller> DownloadAsync(Uri appInstallerUri, CancellationToken cancellationToken)
	{
		// A certificate error is not reported as a plain false result. The callback throws an
		// AuthenticationException whose Data holds the error flags, issuer, subject and
		// thumbprint, using 'Unknown' when no certificate is given.
		using var handler = new HttpClientHandler
		{
			ServerCertificateCustomValidationCallback = (_, cert, chain, errors) =>
			{
				if (errors == System.Net.Security.SslPolicyErrors.None)
				{
					return true;
				}

				var ex = new System.Security.Authentication.AuthenticationException("SSL validation failed")
				{
					Data =
					{
						["ssl.errors"] = errors.ToString(),
						["ssl.cert.issuer"] = cert?.Issuer ?? "Unknown",
						["ssl.cert.subject"] = cert?.Subject ?? "Unknown",
						["ssl.cert.thumbprint"] = cert?.GetCertHashString() ?? "Unknown"
					}
				};

				throw ex;
			}
		};

		using var httpClient = new HttpClient(handler);
		
		httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(userAgent);
		httpClient.DefaultRequestHeaders.Accept.ParseAdd("application/appinstaller");
		// A ten-second limit that applies on top of the caller's cancellation token.
		httpClient.Timeout = TimeSpan.FromSeconds(10);

		using var response = await httpClient
			.GetAsync(appInstallerUri, HttpCompletionOption.ResponseHeadersRead, cancellationToken)
			.ConfigureAwait(false);

		response.EnsureSuccessStatusCode();

		// Only the media type is compared, so parameters such as charset are ignored, and the
		// comparison is case-insensitive. A missing Content-Type header yields null and is
		// rejected.
		var contentType = response.Content.Headers.ContentType?.MediaType;
		if (!string.Equals(contentType, "application/appinstaller", StringComparison.OrdinalIgnoreCase))
		{
			var requestUri = response.RequestMessage?.RequestUri ?? appInstallerUri;

			throw new HttpRequestException($"App installer response had unexpected ContentType. " +
					$"Expected 'application/appinstaller', got '{contentType ?? "(none)"}'. " +
					$"Status={(int)response.StatusCode}, Uri={requestUri}. " +
					$"This usually means the request was intercepted by a captive portal, corporate proxy, or web filter.");
		}

		// Buffers the whole body into a read-only stream for the parser (.NET Framework's read takes no token).
		var responseBuffer = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
		using var stream = new MemoryStream(responseBuffer, writable: false);
		var result = new AppInstallerParser().Parse(stream);

		return result;
	}
}
