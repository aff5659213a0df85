/*
 * Desktop variant of the registry-sourced sender; it changes only the rule for when the report is
 * sent.
 */
using MiraLor.ABTests;
using MiraLor.Partners;
using MiraLor.TagManager.Providers.ABTests;
using QuareFen.Configuration.Installer;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.Telemetry;

namespace MiraLor.Utils.FirstStartUpDataProvider
{
    public class DesktopClientInstalledDataSender : RegistrySourceClientInstalledDataSender
    {
        public DesktopClientInstalledDataSender(BrivoViaAppInfo appInfo, IABTestGroup abTestGroup,
            CountryCodeProvider countryCodeProvider, IInstallDataRegistries installDataRegistries,
            IPartnerProvider partnerProvider, ILogger logger, ITelemetry telemetry,
            IBrivoViaService brivoViaService) : base(appInfo, abTestGroup, countryCodeProvider, installDataRegistries,
            partnerProvider, logger, telemetry, brivoViaService)
        {
        }

        protected override bool ShouldSend(IInstallDataRegistries registries)
        {
            // Stricter than the base rule: a missing flag now means no send. The report goes out
            // only when the flag exists and is false, whereas the base class also sends when the
            // flag is missing.
            return registries.TryGetIsClientInstalledCalled(out bool isCalled) && !isCalled;
        }
    }
}
