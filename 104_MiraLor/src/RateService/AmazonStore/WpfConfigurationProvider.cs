/*
 * Reads the rate-product configuration from the path given at construction, using the WPF tag
 * manager type. It returns RateProductConfiguration.AmazonStoreDefault when the load yields null
 * or throws TagManagerLoadingException.
 */
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.RateProduct;

namespace MiraLor.RateService.AmazonStore
{
    public class WpfConfigurationProvider : RateProductConfigurationProvider
    {
        /// <summary>
        /// The path is kept by the base class and read in Provide.
        /// </summary>
        public WpfConfigurationProvider(string configurationFilePath) : base(configurationFilePath){}

        public override RateProductConfiguration Provide()
        {
            var tagManagerSerializer = new TagManager.TagManagerXmlSerializer<WpfTagManagerConfiguration>(configurationFilePath);
            
            try
            {
                return tagManagerSerializer.Load()?.RateProductConfiguration ?? RateProductConfiguration.AmazonStoreDefault;
            }
            catch (TagManagerLoadingException e)
            {
                return RateProductConfiguration.AmazonStoreDefault;
            }
        }
    }
}
