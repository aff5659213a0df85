/*
 * Sends in-app event reports to a device events endpoint as JSON POST requests and turns each
 * failure into a typed exception. ReportInAppEvent serializes the report and hands the body to
 * PostAsync. PostAsync builds the request with CreatePostRequest, sends it, and sorts the outcome:
 * transport failures and timeouts become ServerUnavailableException, a non-success status with a
 * readable error body becomes ErrorResponseException, and any other non-success becomes
 * HttpStatusException. The injected client and the constructor strings are the only state, and
 * nothing changes them after construction.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.Errors;
using OfficeSuite.BrivoVia.Exceptions;
using OfficeSuite.BrivoVia.Serialization;

namespace OfficeSuite.BrivoVia.Contracts;

public sealed class BrivoViaApiV2 : IDevices
{
    private readonly HttpClient httpClient;
    private readonly string appId;
    private readonly string deviceId;
    private readonly string apiUrl;
    private readonly string? clientVersion;

    public BrivoViaApiV2(HttpClient httpClient, string appId, string deviceId,
        string apiUrl, string? clientVersion)
    {
        this.httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        this.appId = appId ?? throw new ArgumentNullException(nameof(appId));
        this.deviceId = deviceId ?? throw new ArgumentNullException(nameof(deviceId));
        this.apiUrl = apiUrl?.TrimEnd('/') ?? throw new ArgumentNullException(nameof(apiUrl));
        // May be null; CreatePostRequest then leaves out the "clv" header.
        this.clientVersion = clientVersion;
    }

    public Task ReportInAppEvent(InAppEventReport report, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(report);
        string body = JsonSerializer.Serialize(report, BrivoViaApiV2JsonContext.Default.InAppEventReport);
        return PostAsync(apiUrl + "/devices/current/events", body, ct);
    }

    private async Task PostAsync(string url, string body, CancellationToken ct)
    {
        using HttpRequestMessage request = CreatePostRequest(url, body);

        HttpResponseMessage response;
        try
        {
            response = await httpClient.SendAsync(request, ct);
        }
        catch (HttpRequestException ex)
        {
            throw new ServerUnavailableException("Server unavailable!", ex);
        }
        catch (TaskCanceledException ex) when (!ct.IsCancellationRequested)
        {
            // This catch is reached only when the caller's token was not cancelled, which is how
            // an HttpClient timeout shows up. A cancellation requested by the caller skips this
            // filter and propagates unchanged.
            throw new ServerUnavailableException("Server unavailable!", ex);
        }

        // Disposes the response on every path out of this block, including the throws below.
        using (response)
        {
            if (response.IsSuccessStatusCode)
                return;

            string responseBody = await response.Content.ReadAsStringAsync();
            // When TryReadError returns true, apiError is non-null, so the null-forgiving operator
            // matches that contract.
            if (TryReadError(responseBody, out ApiError? apiError))
                throw new ErrorResponseException(response.StatusCode, apiError!);

            // Empty bodies, non-JSON bodies and JSON without an error object all end here with
            // only the status code.
            throw new HttpStatusException(response.StatusCode);
        }
    }

    private HttpRequestMessage CreatePostRequest(string url, string body)
    {
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url)
        {
            Content = new StringContent(body, Encoding.UTF8, "application/json"),
        };

        request.Headers.Add("app", appId);
        request.Headers.Add("pushtkn", deviceId);
        // An empty version is treated like null, so no "clv" header is added.
        if (!string.IsNullOrEmpty(clientVersion))
            request.Headers.Add("clv", clientVersion);

        return request;
    }

    private static bool TryReadError(string responseBody, out ApiError? error)
    {
        try
        {
            // An empty body throws JsonException and a literal "null" body yields null; both cases
            // return false.
            ApiErrorResponse? err = JsonSerializer.Deserialize(responseBody, BrivoViaApiV2JsonContext.Default.ApiErrorResponse);
            error = err?.Error;
            return error != null;
        }
        catch (JsonException)
        {
            error = null;
            return false;
        }
    }
}
