/*
 * Fetches in-app configuration from a tag manager endpoint and returns it in the app-side shape.
 * Only the URL is kept between calls.
 */
namespace OfficeSuite.TagManager.InApps;

using System;
using System.Threading.Tasks;

public class WpfPdfExtraInAppsConfigurationDownloader
{
    private readonly string tagManagerUrl;

    public WpfPdfExtraInAppsConfigurationDownloader(string tagManagerUrl)
    {
        this.tagManagerUrl = tagManagerUrl ?? throw new ArgumentNullException(nameof(tagManagerUrl));
    }

    /// <summary>
    /// Builds a new API client and converter on each call. permile and partner go straight to the
    /// request, and any exception from it reaches the caller.
    /// </summary>
    public async Task<InAppsConfiguration> DownloadAsync(int permile, string partner)
    {
        var api = new TagManagerApi(this.tagManagerUrl);
        var wpfPdfExtraConfig = await api.GetWpfPdfExtraInAppsConfiguration(permile, partner);
        var converter = new JsonToInAppsConfigConverter();
        return converter.Convert(wpfPdfExtraConfig);
    }
}
