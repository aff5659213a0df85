/*
 * Copies the two PDF module monetization values from the JSON model into a new
 * MonetizationConfiguration, with no checks or defaults, so whatever the JSON held is what callers
 * receive.
 */
using System;

namespace OfficeSuite.TagManager.Monetization
{
    public class JsonConfigToMonetizationConfigurationConverter
    {
        public MonetizationConfiguration Convert(MonetizationJsonConfig config)
        {
            MonetizationConfiguration monetizationConfiguration = new()
            {
                PdfModule_Banner_DaysBeforeRedisplay = config.PdfModule_Banner_DaysBeforeRedisplay,
                PdfModule_TipOldPremium_MaxCountOfViews = config.PdfModule_TipOldPremium_MaxCountOfViews
            };

            return monetizationConfiguration;
        }
    }
}
