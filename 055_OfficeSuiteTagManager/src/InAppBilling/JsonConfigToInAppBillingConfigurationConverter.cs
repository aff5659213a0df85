/*
 * Copies both billing flags from the JSON model into the data-contract type. A null config throws
 * NullReferenceException.
 */
using System;

namespace OfficeSuite.TagManager.InAppBilling
{
    public class JsonConfigToInAppBillingConfigurationConverter
    {
        public InAppBillingConfiguration Convert(InAppBillingJsonConfig config)
        {
            InAppBillingConfiguration adsConfig = new InAppBillingConfiguration
            {
                IsEnabled = config.IsEnabled,
                ShouldSendUtmParameters = config.ShouldSendUtmParameters
            };
            return adsConfig;
        }
    }
}
