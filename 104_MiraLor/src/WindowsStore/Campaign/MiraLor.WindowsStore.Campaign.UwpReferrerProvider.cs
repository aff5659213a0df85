/*
 * Asks the store for the campaign id, parses it and keeps only its referrer, which Referrer
 * exposes; the value is empty until a FetchAsync call sets it.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Utils.Analytics;

namespace MiraLor.WindowsStore.Campaign
{
    public class UwpReferrerProvider : IReferrerProvider
    {
        private readonly MicrosoftStore store;
        private readonly ILogger logger;
        private volatile string referrer = string.Empty;

        public UwpReferrerProvider(MicrosoftStore store, ILogger logger)
        {
            this.store = store;
            this.logger = logger;
        }

        public string Referrer => referrer;

        public async Task FetchAsync()
        {
            try
            {
                var campaign = await store.GetCampaignId();
                logger.LogInfo($"Microsoft Store Campaign: '{campaign}'");
                var campaignParameters = new StoreCampaignParamsParser().Parse(campaign);
                // A non-empty id with none of the recognised keys comes back whole as the
                // referrer.
                referrer = campaignParameters.Referrer;
            }
            catch (Exception ex)
            {
                // A failure is only logged, so referrer keeps its previous value.
                logger.LogError($"Failed to get campaign with exception: {ex}");
            }
        }
    }
}
