#if UWP
using System;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.Providers;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.Campaign;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Utils.FirstStartUpDataProvider
{
    public sealed class UwpClientInstalledDataSender : ClientInstalledDataSender
    {
        private readonly IAppInfo appInfo;
        private readonly IABTestGroup abTestGroup;
        private readonly string deviceId;
        private readonly IMicrosoftStore microsoftStore;

        public UwpClientInstalledDataSender(
            IAppInfo appInfo,
            IABTestGroup abTestGroup,
            string deviceId,
            IMicrosoftStore microsoftStore,
            ILogger logger,
            ITelemetry telemetry) : base(appInfo, logger, telemetry)
        {
            this.appInfo = appInfo;
            this.abTestGroup = abTestGroup;
            this.deviceId = deviceId;
            this.microsoftStore = microsoftStore;
        }

        protected override string GetInstallationId()
        {
            return null;
        }

        protected override async Task<ClientInstalledPayload> GetPayload()
        {
            var storeCampaignId = await microsoftStore.GetCampaignId();
            var campaignParamsParser = new StoreCampaignParamsParser();
            var campaignParameters = campaignParamsParser.Parse(storeCampaignId);
            var registries = new QuarefenRegistries();
            registries.TryReadStartupDate(out DateTime startupDate);

            return new ClientInstalledPayload(
                deviceId,
                startupDate.ToUnixTimestamp(),
                appInfo.AppId,
                abTestGroup.ABTestGroup,
                null,
                campaignParameters.Referrer,
                campaignParameters.MediaSource,
                campaignParameters.Medium,
                campaignParameters.Campaign,
                "Microsoft Store",
                ApplicationUtils.GetApplicationVersion());
        }

        protected override bool ShouldSend(QuarefenRegistries registries)
        {
            if (registries.TryGetIsClientInstalledCalled(out var isClientInstalledCalled) == true &&
                isClientInstalledCalled == true)
            {
                return false;
            }
            return true;
        }
    }
}
#endif
