/*
 * Opens a promotional web page when the configuration enables it. IsAvailable and Changed both
 * delegate to the config provider, so subscribers attach directly to the provider's event.
 * OpenAsync reads the configuration again, throws when it is disabled, and looks up the country
 * code. It then builds the URL from the configured base URL, the language code and the country
 * code, and passes it to the URI opener. Cancellation is checked only before and after the country
 * lookup; the token is not passed into it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using MiraLor.ABTests;
using MiraLor.OfficeSuiteUrl;
using MiraLor.TagManager;
using MiraLor.TagManager.Providers.QuickInvoice;
using MiraLor.Utils;

namespace MiraLor.QuickInvoice
{
    public sealed class QuickInvoicePromo : IQuickInvoicePromo
    {
        private readonly IQuickInvoiceConfigProvider configProvider;
        private readonly ICountryCodeProvider countryCodeProvider;
        private readonly IFourLetterLanguageProvider languageProvider;
        private readonly IUriOpener uriOpener;
        private readonly IOfficeSuiteUrlBuilder urlBuilder;

        public QuickInvoicePromo(
            IQuickInvoiceConfigProvider configProvider,
            ICountryCodeProvider countryCodeProvider,
            IFourLetterLanguageProvider languageProvider,
            IUriOpener uriOpener,
            IOfficeSuiteUrlBuilder urlBuilder)
        {
            // Every dependency is required, so a missing one fails at construction instead of on
            // first use.
            this.configProvider = configProvider ?? throw new ArgumentNullException(nameof(configProvider));
            this.countryCodeProvider = countryCodeProvider ?? throw new ArgumentNullException(nameof(countryCodeProvider));
            this.languageProvider = languageProvider ?? throw new ArgumentNullException(nameof(languageProvider));
            this.uriOpener = uriOpener ?? throw new ArgumentNullException(nameof(uriOpener));
            this.urlBuilder = urlBuilder ?? throw new ArgumentNullException(nameof(urlBuilder));
        }

        /// <summary>
        /// Reads the configuration on every access rather than caching it, so the value follows the
        /// provider.
        /// </summary>
        public bool IsAvailable => configProvider.GetQuickInvoiceConfiguration().IsEnabled;

        public event EventHandler Changed
        {
            add => configProvider.Changed += value;
            remove => configProvider.Changed -= value;
        }

        public async Task OpenAsync(CancellationToken cancellationToken)
        {
            var configuration = configProvider.GetQuickInvoiceConfiguration();
            // The configuration is read again here, so a promo disabled after an IsAvailable check
            // still throws instead of opening.
            if (!configuration.IsEnabled)
            {
                throw new InvalidOperationException("Quick Invoice promo is disabled.");
            }

            cancellationToken.ThrowIfCancellationRequested();

            // A failed lookup returns null instead of throwing, so the URL builder then receives a
            // null country code.
            string countryCode = await GetCountryCodeAsync();

            cancellationToken.ThrowIfCancellationRequested();

            var url = urlBuilder.BuildQuickInvoiceUrl(configuration.Url, languageProvider.Code, countryCode);
            uriOpener.OpenSafe(url);
        }

        private async Task<string> GetCountryCodeAsync()
        {
            try
            {
                var code = await countryCodeProvider.Provide();
                // Surrounding whitespace is trimmed, and a null code stays null.
                return code?.Trim();
            }
            catch (Exception ex)
            {
                // Any exception from the provider is logged and turned into null, so OpenAsync
                // carries on.
                Log.WriteRelease(nameof(QuickInvoicePromo), "Failed to determine country code with ex: {0}", ex);
                return null;
            }
        }
    }
}
