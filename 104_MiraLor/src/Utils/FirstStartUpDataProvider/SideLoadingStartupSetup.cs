/*
 * Runs the sideloading startup steps. It starts the install report without awaiting it, then
 * awaits the country code and passes it to the tag manager. Last, it may switch the update channel
 * to Beta. The switch happens only when enforcement has not already been applied and either the
 * beta config provider or the registry flag asks for it. Every dependency is required at
 * construction.
 */
using System;
using System.Threading.Tasks;
using MiraLor.ABTests;
using MiraLor.AutoUpdate;
using MiraLor.TagManager.Providers.BetaUsers;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.TagManager.Providers;

namespace MiraLor.Utils.FirstStartUpDataProvider
{
    public class SideLoadingStartupSetup : IStartupSetup
    {
        private readonly IClientInstalledDataSender clientInstalledDataSender;
        private readonly ITagManagerSetup tagManagerSetup;
        private readonly IUpdateChannelStore updateChannelStore;
        private readonly CountryCodeProvider countryCodeProvider;
        private readonly IBetaChannelConfigProvider betaChannelConfigProvider;
        private readonly ILogger logger;

        public SideLoadingStartupSetup(
            IClientInstalledDataSender clientInstalledDataSender,
            ITagManagerSetup tagManagerSetup,
            IUpdateChannelStore updateChannelStore,
            CountryCodeProvider countryCodeProvider,
            IBetaChannelConfigProvider betaChannelConfigProvider,
            ILogger logger)
        {
            // Each dependency is checked here, so a null throws ArgumentNullException at
            // construction.
            this.clientInstalledDataSender = clientInstalledDataSender ?? throw new ArgumentNullException(nameof(clientInstalledDataSender));
            this.tagManagerSetup = tagManagerSetup ?? throw new ArgumentNullException(nameof(tagManagerSetup));
            this.updateChannelStore = updateChannelStore ?? throw new ArgumentNullException(nameof(updateChannelStore));
            this.countryCodeProvider = countryCodeProvider ?? throw new ArgumentNullException(nameof(countryCodeProvider));
            this.betaChannelConfigProvider = betaChannelConfigProvider ?? throw new ArgumentNullException(nameof(betaChannelConfigProvider));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task Setup()
        {
            // Not awaited, so the report runs alongside the country lookup and the beta check.
            clientInstalledDataSender.RequestSend().Forget(logger);
            string countryCode = await countryCodeProvider.Provide();
            tagManagerSetup.UpdateCountryCode(countryCode);
            // Runs after the country code is awaited, so a failing lookup ends Setup before the
            // channel is ever checked.
            EnforceBetaChannelIfNeeded();
        }

        private void EnforceBetaChannelIfNeeded()
        {
            var registries = new QuarefenRegistries();
            // Example: if enforcement was already applied, nothing changes even when the config
            // asks for beta. If it was not, and either source returns true, the channel becomes
            // Beta and StopBetaChannelEnforcement is called.
            if (!registries.IsBetaChannelAlreadyEnforced() && IsBetaAutoEnrollEnabled(registries))
            {
                updateChannelStore.SetUpdateChannel(QuareFen.Configuration.Installer.UpdateChannel.Beta);
                registries.StopBetaChannelEnforcement();
            }
        }

        private bool IsBetaAutoEnrollEnabled(QuarefenRegistries registries)
        {
            // Either source is enough; the registry flag is read only when the config provider
            // returns false.
            return betaChannelConfigProvider.GetEnforceBetaChannel() || registries.GetEnforceBetaChannel();
        }
    }
}
