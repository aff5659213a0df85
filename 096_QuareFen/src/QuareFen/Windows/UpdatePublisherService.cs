/*
 * Fetches app-file metadata for one app and version from an update endpoint over HTTP GET and
 * returns it deserialized. The three arguments are checked for blank values first. The query URL
 * is built next, and a fresh HttpClient sends the request. The response is then either turned into
 * an exception or parsed with the source-generated JSON context.
 */
using System.Net.Http;
using System.Text.Json;

namespace QuareFen.Windows;

public class UpdatePublisherService : IUpdatePublisherService
{
    public async Task<AppFilesResponse> GetAppFilesAsync(string baseUrl, string app, string version, CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(baseUrl))
        {
            throw new ArgumentException("baseUrl cannot be empty.", nameof(baseUrl));
        }

        if (string.IsNullOrWhiteSpace(app))
        {
            throw new ArgumentException("App cannot be empty.", nameof(app));
        }

        if (string.IsNullOrWhiteSpace(version))
        {
            throw new ArgumentException("Version cannot be empty.", nameof(version));
        }

        // app and version are escaped, so an app of "My App" is sent as My%20App, while baseUrl is
        // used exactly as given.
        var url = $"{baseUrl}/app-files?app={Uri.EscapeDataString(app)}&version={Uri.EscapeDataString(version)}";

        using var http = new HttpClient();
        using var req = new HttpRequestMessage(HttpMethod.Get, url);
        using var resp = await http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct)
            .ConfigureAwait(false);

        if (!resp.IsSuccessStatusCode)
        {
            var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            throw new HttpRequestException($"EXP request failed: {(int)resp.StatusCode} {resp.ReasonPhrase}. Body: {body}");
        }

        var json = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
        var data = JsonSerializer.Deserialize(json, AppFilesJsonContext.Default.AppFilesResponse);

        // A payload that parsed but has no Appinstaller value still counts as invalid.
        if (data == null || string.IsNullOrWhiteSpace(data.Appinstaller))
        {
            throw new InvalidOperationException("EXP payload invalid or missing required fields.");
        }

        return data;
    }
}
