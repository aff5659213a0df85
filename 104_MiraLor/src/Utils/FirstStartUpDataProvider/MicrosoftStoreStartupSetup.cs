/*
 * Runs the Microsoft Store startup steps. It awaits the store referrer fetch, then starts the
 * install report without awaiting it. It finally awaits the country code and passes it to the tag
 * manager. Every dependency is required at construction.
 */
using QuareFen.Core.Contracts.Interfaces;
using System.Threading.Tasks;
using MiraLor.ABTests;
using MiraLor.WindowsStore.Campaign;
using MiraLor.TagManager.Providers;
using System;

namespace MiraLor.Utils.FirstStartUpDataProvider
{
    public class MicrosoftStoreStartupSetup : IStartupSetup
    {
        private readonly IClientInstalledDataSender clientInstalledDataSender;
        private readonly UwpReferrerProvider microsoftStoreReferrerProvider;
        private readonly CountryCodeProvider countryCodeProvider;
        private readonly ITagManagerSetup tagManagerSetup;
        private readonly ILogger logger;

        public MicrosoftStoreStartupSetup(IClientInstalledDataSender clientInstalledDataSender,
            UwpReferrerProvider microsoftStoreReferrerProvider,
            CountryCodeProvider countryCodeProvider,
            ITagManagerSetup tagManagerSetup,
            ILogger logger)
        {
            // Each dependency is checked here, so a null throws ArgumentNullException at
            // construction.
            this.clientInstalledDataSender = clientInstalledDataSender ?? throw new ArgumentNullException(nameof(clientInstalledDataSender));
            this.microsoftStoreReferrerProvider = microsoftStoreReferrerProvider ?? throw new ArgumentNullException(nameof(microsoftStoreReferrerProvider));
            this.countryCodeProvider = countryCodeProvider ?? throw new ArgumentNullException(nameof(countryCodeProvider));
            this.tagManagerSetup = tagManagerSetup ?? throw new ArgumentNullException(nameof(tagManagerSetup));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task Setup()
        {
            // Awaited before the report starts, so the fetch has finished by the time RequestSend
            // runs; if it throws, Setup stops and no report is started.
            await microsoftStoreReferrerProvider.FetchAsync();
            // Not awaited, so the country lookup below runs while the report is still in progress.
            clientInstalledDataSender.RequestSend().Forget(logger);
            string countryCode = await countryCodeProvider.Provide();
            tagManagerSetup.UpdateCountryCode(countryCode);
        }
    }
}
