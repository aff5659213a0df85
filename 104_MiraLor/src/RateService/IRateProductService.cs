using OfficeSuite.TagManager.RateUs;

namespace MiraLor.RateService
{
    /// <summary>
    /// Decides whether the rate-product flow should run.
    /// </summary>
    public interface IRateProductService
    {
        /// <summary>
        /// Selects the appropriate flow for the current installation.
        /// </summary>
        bool ShouldRateProduct();
    }
}
