namespace OfficeSuite.BrivoVia.Data
{
    public static class CreateSubscriptionWithKeyResultExtensions
    {
        /// <summary>
        /// True when the service reports in the result's metadata that linking the key merged two
        /// accounts; false for a null result.
        /// </summary>
        public static bool IsAccountsMerged(this CreateSubscriptionWithKeyResult result)
        {
            return result?.Metadata != null
                && result.Metadata.TryGetValue(CreateSubscriptionWithKeyConstants.AccountsMerged, out string merged)
                && bool.TryParse(merged, out bool isMerged)
                && isMerged;
        }
    }
}
