/*
 * Contract returning the rate-product configuration object from the tag manager types.
 */
using OfficeSuite.TagManager.RateProduct;

namespace MiraLor.RateService;

public interface IRateProductConfigurationProvider
{
    RateProductConfiguration GetRateConfig();
}
