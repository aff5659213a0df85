/*
 * Turns the multiple-plans JSON model into the app's configuration object by copying matching
 * fields.
 */
namespace OfficeSuite.TagManager.MultiplePlans
{
    public class JsonToMultiplePlansConfigConverter
    {
        /// <summary>
        /// Copies six fields one to one, so OfferMultiplePlans is not carried over. A null config
        /// throws NullReferenceException on the first property read.
        /// </summary>
        public MultiplePlansConfiguration Convert(MultiplePlansJsonConfig config) =>
            new MultiplePlansConfiguration
            {
                ColorBuyButton = config.ColorBuyButton,
                AbTestGroup = config.AbTestGroup,
                InApps = config.InApps,
                DiscountCode = config.DiscountCode,
                ShowMonthlyPrices = config.ShowMonthlyPrices,
                FallbackInApp = config.FallbackInApp,
            };
    }
}
