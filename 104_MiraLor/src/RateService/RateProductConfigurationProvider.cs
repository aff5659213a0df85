/*
 * Abstract base that keeps a configuration file path for subclasses whose Provide builds a
 * RateProductConfiguration.
 */
using OfficeSuite.TagManager.RateProduct;

namespace MiraLor.RateService
{
    public abstract class RateProductConfigurationProvider
    {
        /// <summary>
        /// Protected and not readonly, so subclasses can read it or reassign it.
        /// </summary>
        protected string configurationFilePath;
        
        public RateProductConfigurationProvider(string configurationFilePath)
        {
            this.configurationFilePath = configurationFilePath;
        }

        public abstract RateProductConfiguration Provide();
    }
}
