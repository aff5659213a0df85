/*
 * Runs the desktop startup steps. It starts the install report without awaiting it, then applies a
 * one-time switch to the beta update channel. It asks the auto-updater to launch, and finally
 * awaits the country code and passes it to the tag manager. Every dependency is required at
 * construction.
 */
namespace MiraLor.Utils.FirstStartUpDataProvider
{
    using System;
    using System.Threading.Tasks;
    using AutoUpdate;
    using QuareFen.Core;
    using QuareFen.Core.Contracts.Interfaces;
    using ABTests;
    using TagManager.Providers;

    public class DesktopStartupSetup : IStartupSetup
    {
        private readonly IClientInstalledDataSender clientInstalledDataSender;
        private readonly IServiceLauncher autoUpdaterLauncher;
        private readonly IUpdateChannelStore updateChannelStore;
        private readonly CountryCodeProvider countryCodeProvider;
        private readonly ITagManagerSetup tagManagerSetup;
        private readonly ILogger logger;

        public DesktopStartupSetup(
            IClientInstalledDataSender clientInstalledDataSender,
            IServiceLauncher serviceLauncher,
            IUpdateChannelStore updateChannelStore,
            CountryCodeProvider countryCodeProvider,
            ITagManagerSetup tagManagerSetup,
            ILogger logger)
        {
            // Each dependency is checked here, so a null throws ArgumentNullException at
            // construction instead of failing later inside Setup.
            this.clientInstalledDataSender = clientInstalledDataSender ?? throw new ArgumentNullException(nameof(clientInstalledDataSender));
            this.autoUpdaterLauncher = serviceLauncher ?? throw new ArgumentNullException(nameof(serviceLauncher));
            this.updateChannelStore = updateChannelStore ?? throw new ArgumentNullException(nameof(updateChannelStore));
            this.countryCodeProvider = countryCodeProvider ?? throw new ArgumentNullException(nameof(countryCodeProvider));
            this.tagManagerSetup = tagManagerSetup ?? throw new ArgumentNullException(nameof(tagManagerSetup));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task Setup()
        {
            // Not awaited: the report runs alongside the rest of Setup, and Forget is given the
            // logger for anything it surfaces.
            clientInstalledDataSender.RequestSend().Forget(logger);
            // Runs before RequestLaunch, so the channel is already stored when the updater is
            // asked to start.
            EnforceBetaChannelIfNeeded();
            autoUpdaterLauncher.RequestLaunch();
            // Awaited last, so the beta switch and the updater launch do not wait for the country
            // lookup.
            string countryCode = await countryCodeProvider.Provide();
            tagManagerSetup.UpdateCountryCode(countryCode);
        }

        private void EnforceBetaChannelIfNeeded()
        {
            var registries = new QuarefenRegistries();
            // After switching to Beta, StopBetaChannelEnforcement is called so the switch is not
            // repeated on the next start.
            if (registries.GetEnforceBetaChannel())
            {
                updateChannelStore.SetUpdateChannel(QuareFen.Configuration.Installer.UpdateChannel.Beta);
                registries.StopBetaChannelEnforcement();
            }
        }
    }
}
