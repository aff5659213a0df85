/*
 * Reports whether parsed campaign parameters carry no data: true only when campaign, media source,
 * medium and referrer are all null or empty.
 */
namespace MiraLor.WindowsStore.Campaign
{
    public static class CampaignParametersExtensions
    {
        public static bool IsEmpty(this CampaignParameters installParams)
        {
            return string.IsNullOrEmpty(installParams.Campaign)
                && string.IsNullOrEmpty(installParams.MediaSource)
                && string.IsNullOrEmpty(installParams.Medium)
                && string.IsNullOrEmpty(installParams.Referrer);
        }
    }
}
