/*
 * Builds the install report for Microsoft Store installs. The report uses the store campaign id
 * parsed into referrer, media source, medium and campaign, and takes the install time from the
 * registry startup date. Its download source is fixed to "Microsoft Store", with no country code
 * and an empty channel. The base class still decides whether to send and provides the mutex
 * guarding the call.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Constants.AppInfo;
using QuareFen.Constants;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.Telemetry;
using OfficeSuite.BrivoVia.Conversions;
using OfficeSuite.BrivoVia.Data;
using QuareFen.Configuration.Installer;
using QuareFen.Windows;
using QuareFen.Wpf.Utils;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.WindowsStore.Campaign;
using MiraLor.WindowsStore;

namespace MiraLor.Utils.FirstStartUpDataProvider
{
    public sealed class MicrosoftStoreClientInstalledDataSender : ClientInstalledDataSender
    {
        private readonly BrivoViaAppInfo appInfo;
        private readonly IABTestGroup abTestGroup;
        private readonly IMicrosoftStore microsoftStore;

        public MicrosoftStoreClientInstalledDataSender(BrivoViaAppInfo appInfo,
            IABTestGroup abTestGroup, IMicrosoftStore microsoftStore, IInstallDataRegistries installDataRegistries,
            ILogger logger, ITelemetry telemetry, IBrivoViaService brivoViaService) : base(appInfo, installDataRegistries, logger, telemetry, brivoViaService)
        {
            this.appInfo = appInfo;
            this.abTestGroup = abTestGroup;
            this.microsoftStore = microsoftStore;
        }

        protected override string GetInstallationId()
        {
            // No installation id exists for store installs, so ClientInstalled receives null here.
            return null;
        }

        protected override async Task<ClientInstalledPayload> GetPayload()
        {
            string campaignParameters = await microsoftStore.GetCampaignId();
            StoreCampaignParamsParser storeCampaignParamsParser = new StoreCampaignParamsParser();
            // The parsed referrer, media source, medium and campaign fields are copied straight
            // into the payload.
            CampaignParameters referrer = storeCampaignParamsParser.Parse(campaignParameters);
            // The success result is ignored, so the payload uses whatever value the call leaves in
            // installDateTime.
            new QuarefenRegistries().TryReadStartupDate(out DateTime installDateTime);
            // Here countryCode is null and channel is empty, unlike the registry-sourced senders.
            // The module comes from GetModule, which is an empty string unless a subclass
            // overrides it.
            ClientInstalledPayload payloadResult = new ClientInstalledPayload(deviceId: MsDeviceId.GetDeviceId(),
                installTime: UnixTimeConverter.ToUnixTimestamp(installDateTime), appId: appInfo.AppId,
                abTestGroup: abTestGroup.ABTestGroup,
                countryCode: null, referrer: referrer.Referrer, mediaSource: referrer.MediaSource,
                medium: referrer.Medium,
                campaign: referrer.Campaign, downloadSource: "Microsoft Store",
                appVersion: ApplicationUtils.GetApplicationVersion(),
                module: GetModule(),
                installationSource: "download", channel: string.Empty, analyticsProperty: "quarefen");
            return payloadResult;
        }
    }
}
