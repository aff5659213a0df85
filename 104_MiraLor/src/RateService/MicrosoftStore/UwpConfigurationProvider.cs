/*
 * Reads the rate-product configuration from the path given at construction, using the UWP tag
 * manager type. It returns RateProductConfiguration.MicrosoftStoreDefault when the load yields
 * null or throws TagManagerLoadingException.
 */
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.RateProduct;

namespace MiraLor.RateService.MicrosoftStore
{
    public class UwpConfigurationProvider : RateProductConfigurationProvider
    {
        /// <summary>
        /// The path is kept by the base class and read in Provide.
        /// </summary>
        public UwpConfigurationProvider(string configurationFilePath) : base(configurationFilePath){}

        public override RateProductConfiguration Provide()
        {
            var tagManagerSerializer = new TagManager.TagManagerXmlSerializer<UwpTagManagerConfiguration>(configurationFilePath);
            
            try
            {
                return tagManagerSerializer.Load()?.RateProductConfiguration ?? RateProductConfiguration.MicrosoftStoreDefault;
            }
            catch (TagManagerLoadingException e)
            {
                return RateProductConfiguration.MicrosoftStoreDefault;
            }
        }
    }
}
