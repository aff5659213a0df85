/*
 * Maps the four upgrade URL strings from the JSON model onto URLsConfiguration, one to one. The
 * strings are not validated, and a null config throws NullReferenceException.
 */
using System;

using OfficeSuite.TagManager.URLs;

namespace OfficeSuite.TagManager.URLs
{
    public class JsonConfigToURLsConfigurationConverter
    {
        public URLsConfiguration Convert(URLsJsonConfig config)
        {
            URLsConfiguration adsConfig = new URLsConfiguration
            {
                PDFExtraModuleOneOffUpgrade = config.PDFExtraModuleOneOffUpgrade,
                PDFExtraModuleUpgrade = config.PDFExtraModuleUpgrade,
                
                PDFExtraOneOffUpgrade = config.PDFExtraOneOffUpgrade,
                PDFExtraUpgrade = config.PDFExtraUpgrade
            };
            return adsConfig;
        }
    }
}
