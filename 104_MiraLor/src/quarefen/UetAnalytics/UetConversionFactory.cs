namespace QuareFen.UetAnalytics
{
    public static class UetConversionFactory
    {
        /// <summary>
        /// A started trial is a conversion of its own and brings no revenue; a paid purchase reports
        /// its price, given in millionths of the currency unit.
        /// </summary>
        public static UetConversion Create(bool isSubscription, bool isTrial, string purchaseProduct, string inApp, double priceMicros, string currencyCode)
        {
            string eventAction = isTrial ? "start_trial" : isSubscription ? "subscribe" : "purchase";
            double revenue = isTrial ? 0 : priceMicros / 1000000;

            return new UetConversion(eventAction, purchaseProduct, inApp, revenue, currencyCode);
        }
    }
}
