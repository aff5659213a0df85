/*
 * Builds the relay endpoints for Microsoft Graph notifications from the configured API root. It
 * also derives an app identifier from the device id and a client version from the build number.
 */
using System;
using OfficeSuite.Organizer.Graph.Notifications.Firebase;
using MiraLor.Utils;

namespace OfficeSuite.Organizer.App.Notifications;

public sealed class GraphRelayApiConfig : IGraphRelayApiConfig
{
    private const string RelayRoot = "v2/microsoft-graph";
    
    public GraphRelayApiConfig(string deviceId)
    {
        var baseUrl = GetBrivoViaBaseUrl();
        ChangeNotificationsUrl = baseUrl + $"/{RelayRoot}/webhooks/change-notifications";
        LifecycleNotificationsUrl = baseUrl + $"/{RelayRoot}/webhooks/lifecycle-notifications";
        DevicesUrl = baseUrl + $"/{RelayRoot}/devices";
        SubscriptionsUrl = baseUrl + $"/{RelayRoot}/subscriptions";
        DeviceId = deviceId;
        // Takes the text after the last colon, so "a:b:c" gives "c"; with no colon LastIndexOf
        // returns -1, and the whole id is kept.
        AppIdentifier = deviceId.Substring(deviceId.LastIndexOf(':') + 1);
        ClientVersion = ApplicationUtils.GetBuildNumber();
    }

    public string ChangeNotificationsUrl { get; }
    public string LifecycleNotificationsUrl { get; }
    public string SubscriptionsUrl { get; }
    public string DevicesUrl { get; }
    public string DeviceId { get; }
    public string AppIdentifier { get; }
    public string ClientVersion { get; }

    private static string GetBrivoViaBaseUrl()
    {
        // AppConfiguration.BrivoViaApiUrl is the /api root, e.g https://host/api.
        // Relay endpoint construction below assumes base origin without /api suffix.
        var brivoViaBaseUrl = MiraLor.AppConfiguration.BrivoViaApiUrl.TrimEnd('/');
        // The check ignores case and removes a single trailing /api only; trimming the slash first
        // means a root ending in /api/ is stripped too.
        if (brivoViaBaseUrl.EndsWith("/api", System.StringComparison.OrdinalIgnoreCase))
        {
            brivoViaBaseUrl = brivoViaBaseUrl.Substring(0, brivoViaBaseUrl.Length - "/api".Length);
        }

        return brivoViaBaseUrl;
    }
}
