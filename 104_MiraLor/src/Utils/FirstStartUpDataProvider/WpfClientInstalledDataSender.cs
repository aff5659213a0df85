/*
 * Supplies the data that the base ClientInstalledDataSender reports once the client is installed.
 * It provides an installer id and a payload built from registry-stored install time and
 * attribution fields, plus the device id, app id, A/B test group, country code and application
 * version. ShouldSend allows a send only when the registry has a flag showing the installed event
 * has not yet been called.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using QuareFen.Core.Authentication;
using MiraLor.ABTests;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.TagManager.Providers.ABTests;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Utils.FirstStartUpDataProvider
{
    using System.Threading.Tasks;
    using MiraLor.Utils;

    public sealed class WpfClientInstalledDataSender(
        IAppInfo appInfo,
        IABTestGroup abTestGroup,
        string deviceId,
        CountryCodeProvider countryCodeProvider,
        ILogger logger,
        ITelemetry telemetry)
        : ClientInstalledDataSender(appInfo, logger, telemetry)
    {
        private readonly IAppInfo appInfo = appInfo;
        private readonly IABTestGroup abTestGroup = abTestGroup;
        private readonly string deviceId = deviceId;
        private readonly CountryCodeProvider countryCodeProvider = countryCodeProvider;

        /// <summary>
        /// Reads the installer id from the registry on every call. It returns whatever value the
        /// out parameter holds, whether or not the read succeeded.
        /// </summary>
        protected override string GetInstallationId()
        {
            var registries = new QuarefenRegistries();
            registries.TryReadInstallerId(out string installationId);
            return installationId;
        }

        /// <summary>
        /// The country code is awaited first, then each registry field is read. The success results
        /// are not checked, so every field carries whatever value its out parameter received.
        /// </summary>
        protected override async Task<ClientInstalledPayload> GetPayload()
        {
            var countryCode = await countryCodeProvider.Provide();

            var registries = new QuarefenRegistries();
            registries.TryGetInstallDateTime(out var installationTime);
            registries.TryReadReferrer(out var referrer);
            registries.TryReadCampaign(out var campaign);
            registries.TryReadMediaSource(out var source);
            registries.TryReadMedium(out var medium);

            // Arguments are positional, so their order must match the ClientInstalledPayload
            // constructor. The store name is a fixed literal.
            return new ClientInstalledPayload(
                deviceId,
                UnixTimeConverter.ToUnixTimestamp(installationTime),
                appInfo.AppId,
                abTestGroup.ABTestGroup,
                countryCode,
                referrer,
                source,
                medium,
                campaign,
                "Example Store",
                ApplicationUtils.GetApplicationVersion());
        }

        /// <summary>
        /// If the flag cannot be read, this returns false, so a missing flag suppresses the send
        /// instead of triggering it.
        /// </summary>
        protected override bool ShouldSend(QuarefenRegistries registries)
        {
            if (registries.TryGetIsClientInstalledCalled(out var isClientInstalledCalled))
            {
                return isClientInstalledCalled == false;
            }

            return false;
        }
    }
}
