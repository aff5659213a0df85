/*
 * Registry-sourced sender for one module of the app, identified through a provider function. It
 * uses the base ShouldSend, so it sends when the flag is missing or false. Its mutex name includes
 * the module id, and the payload carries the module name. The module provider is called each time
 * either value is needed.
 */
using System;
using MiraLor.ABTests;
using MiraLor.Partners;
using MiraLor.SingleSign;
using MiraLor.TagManager.Providers.ABTests;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Extensions;
using QuareFen.BrivoVia;
using QuareFen.Telemetry;

namespace MiraLor.Utils.FirstStartUpDataProvider
{
    public class SideloadingClientInstalledDataSender : RegistrySourceClientInstalledDataSender
    {
        private readonly Func<ApplicationID> moduleIdProvider;

        public SideloadingClientInstalledDataSender(BrivoViaAppInfo appInfo, IABTestGroup abTestGroup,
            CountryCodeProvider countryCodeProvider, IInstallDataRegistries installDataRegistries, Func<ApplicationID> moduleIdProvider, IPartnerProvider partnerProvider,
            ILogger logger, ITelemetry telemetry, IBrivoViaService brivoViaService) : base(appInfo, abTestGroup, countryCodeProvider, installDataRegistries, partnerProvider, logger,
            telemetry, brivoViaService)
        {
            this.moduleIdProvider = moduleIdProvider;
        }

        protected override string GetProcessGuardName()
        {
            SynchronizationPrimitivesNames synchronizationPrimitivesNames = new(brivoViaAppInfo.AppId);
            // The name depends on both AppId and module id, so different modules of the same app
            // get separate guards.
            return synchronizationPrimitivesNames.GetClientInstalledMutexName(moduleIdProvider().ToString());
        }

        protected override string GetModule()
        {
            // Called again rather than cached, so it reflects the provider's current module id.
            return moduleIdProvider().ToModuleName();
        }
    }
}
