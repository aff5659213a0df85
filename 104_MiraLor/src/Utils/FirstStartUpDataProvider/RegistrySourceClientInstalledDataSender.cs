/*
 * Base for senders whose install data comes from the installer registry values. The installation
 * id, referrer, campaign, media source, medium and installation source are read from the install
 * registries. The install time is read from the registry install date. The country code is
 * awaited, the partner name becomes the channel, and the download source is fixed to "QuareFen
 * Store". Subclasses still choose ShouldSend, GetModule and the mutex name.
 */
using System;
using System.Threading.Tasks;
using MiraLor.ABTests;
using MiraLor.Partners;
using MiraLor.TagManager.Providers.ABTests;
using QuareFen.Configuration.Installer;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.Telemetry;
using QuareFen.Windows;
using QuareFen.Wpf.Utils;
using OfficeSuite.BrivoVia.Conversions;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Utils.FirstStartUpDataProvider
{
    public abstract class RegistrySourceClientInstalledDataSender : ClientInstalledDataSender
    {
        private readonly IABTestGroup abTestGroup;
        private readonly CountryCodeProvider countryCodeProvider;
        private readonly IPartnerProvider partnerProvider;

        protected RegistrySourceClientInstalledDataSender(BrivoViaAppInfo appInfo,
            IABTestGroup abTestGroup,
            CountryCodeProvider countryCodeProvider, IInstallDataRegistries installDataRegistries,
            IPartnerProvider partnerProvider, ILogger logger, ITelemetry telemetry,
            IBrivoViaService brivoViaService) : base(appInfo, installDataRegistries, logger, telemetry, brivoViaService)
        {
            this.abTestGroup = abTestGroup;
            this.countryCodeProvider = countryCodeProvider;
            this.partnerProvider = partnerProvider;
        }

        protected override string GetInstallationId()
        {
            // The success result is ignored; when no installer id is stored, the returned
            // installId is whatever the call leaves in it.
            installDataRegistries.TryReadInstallerId(out string installId);
            return installId;
        }

        protected override async Task<ClientInstalledPayload> GetPayload()
        {
            // Awaited before any registry reads, so a slow country lookup delays the whole
            // payload.
            string countryCode = await countryCodeProvider.Provide();
            // Unlike the Microsoft Store sender, the install time here comes from
            // TryGetInstallDateTime rather than the startup date.
            new QuarefenRegistries().TryGetInstallDateTime(out DateTime timestamp);
            installDataRegistries.TryReadReferrer(out string senderReferer);
            installDataRegistries.TryReadCampaign(out string campaign);
            installDataRegistries.TryReadMediaSource(out string mediaSource);
            installDataRegistries.TryReadMedium(out string medium);
            // Goes into installation_source, while download_source is always the fixed store name.
            string installationSource = installDataRegistries.ReadInstallationSource();
            
            // When a partner is found, its name's ToString becomes the channel; otherwise the
            // channel is an empty string.
            string partner = partnerProvider.TryProvide(out PartnerName partnerName) ? partnerName.ToString() : string.Empty;
            
            // The module comes from GetModule, which is an empty string unless a subclass such as
            // the sideloading sender overrides it.
            ClientInstalledPayload payloadResult = new ClientInstalledPayload(deviceId: MsDeviceId.GetDeviceId(),
                installTime: UnixTimeConverter.ToUnixTimestamp(timestamp), appId: brivoViaAppInfo.AppId,
                abTestGroup: abTestGroup.ABTestGroup,
                countryCode: countryCode, referrer: senderReferer, mediaSource: mediaSource, medium: medium,
                campaign: campaign, downloadSource: "QuareFen Store",
                appVersion: ApplicationUtils.GetApplicationVersion(),
                module: GetModule(),
                installationSource: installationSource, channel: partner, analyticsProperty: "quarefen");
            return payloadResult;
        }
    }
}
