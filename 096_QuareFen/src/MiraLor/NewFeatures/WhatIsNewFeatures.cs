/*
 * Resolves the what's-new page URL for a module. A URL from the app-links configuration wins when
 * it is not blank; otherwise the current application version, module name and language are sent to
 * the web pages service, and a URL comes back only if that probe answers "1". Subclasses supply
 * the module name and can replace the URL templates, the formatting or the whole default lookup.
 */
using MiraLor.TagManager.Providers.AppLinks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.Utils;

namespace MiraLor.NewFeatures
{
    public abstract class WhatIsNewFeatures
    {
        private const string UrlTemplateFormatValue = "{0}/windows/{1}/whatsnew/?version={2}&lang={3}";
        private const string HaveWhatIsNewUrlTemplateFormatValue = "{0}/windows/{1}/whatsnew/?version={2}&lang={3}&haveNewVersion=1";
        private readonly IAppLinksConfigProvider appLinksProvider;
        private readonly IQuareFenWebUrls webUrls;

        public WhatIsNewFeatures(IAppLinksConfigProvider appLinksProvider, IQuareFenWebUrls webUrls)
        {
            this.appLinksProvider = appLinksProvider;
            this.webUrls = webUrls;
        }

        protected abstract string ModuleName { get; }
        protected virtual string UrlTemplateFormat => UrlTemplateFormatValue;
        protected virtual string HaveWhatIsNewUrlTemplateFormat => HaveWhatIsNewUrlTemplateFormatValue;

        /// <summary>
        /// A configured URL is reported as succeeded and marked to open in the browser.
        /// </summary>
        public virtual Task<WhatIsNewResult> TryGetUrl(string language, CancellationToken cancellationToken)
        {
            var url = this.appLinksProvider.GetWhatIsNewUrl();
            if (!string.IsNullOrWhiteSpace(url))
            {
                return Task.FromResult(new WhatIsNewResult(url, true, true));
            }
            return TryGetDefaultUrl(language, cancellationToken);
        }

        public Task<WhatIsNewResult> TryGetDefaultUrl(string language, CancellationToken cancellationToken)
        {
            return TryGetDefaultUrlCore(language, cancellationToken);
        }

        /// <summary>
        /// Builds only the returned page URL; the probe in TryGetDefaultUrlCore formats its own
        /// template, so overriding this leaves the probe unchanged.
        /// </summary>
        protected virtual string FormatUrl(string webPagesUrl, string version, string language)
        {
            return string.Format(UrlTemplateFormat, webPagesUrl, this.ModuleName, version, language);
        }

        protected virtual async Task<WhatIsNewResult> TryGetDefaultUrlCore(string language, CancellationToken cancellationToken)
        {
            try
            {
                string version = ApplicationVersion.GetCurrentApplicationVersion().ToString();

                using var client = new HttpClient();
                // With module "pdf", version "1.2.3" and language "en", the probe ends in
                // "/windows/pdf/whatsnew/?version=1.2.3&lang=en&haveNewVersion=1".
                string whatIsNewUrl = string.Format(HaveWhatIsNewUrlTemplateFormat, this.webUrls.WebPagesUrl, this.ModuleName, version, language);
                using var reply = await client.GetAsync(whatIsNewUrl, cancellationToken);
                // A non-success status throws here and lands in the catch, giving the same failed
                // result as a body other than "1".
                var response = await reply.EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync();
                // The whole decoded body must equal "1"; surrounding whitespace or a trailing
                // newline fails the comparison.
                if (System.Text.Encoding.UTF8.GetString(response) == "1")
                {
                    return new WhatIsNewResult(this.FormatUrl(this.webUrls.WebPagesUrl, version, language), true);
                }

                return new WhatIsNewResult(null, false);
            }
            catch (Exception ex)
            {
                // Cancellation and network errors are logged here, not rethrown.
                const string TAG = nameof(WhatIsNewFeatures);
                Log.WriteError(TAG, $"Failed to get what is new url = {ex}");
                return new WhatIsNewResult(null, false);
            }
        }
    }

    /// <summary>
    /// ShouldOpenInBrowser is true only for the configured-URL case in TryGetUrl.
    /// </summary>
    public class WhatIsNewResult
    {
        public WhatIsNewResult(string? url, bool succeeded, bool shouldOpenInBrowser = false)
        {
            this.Url = url;
            this.Succeeded = succeeded;
            this.ShouldOpenInBrowser = shouldOpenInBrowser;
        }

        public string? Url { get; private set; }

        public bool Succeeded { get; private set; }

        public bool ShouldOpenInBrowser { get; private set; }
    }
}
