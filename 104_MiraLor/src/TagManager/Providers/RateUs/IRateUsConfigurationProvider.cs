/*
 * Rate-us configuration source with a Changed event for refreshes.
 */
using OfficeSuite.TagManager.RateUs;

namespace MiraLor.TagManager.Providers.RateUs;

public interface IRateUsConfigurationProvider : IChangeable
{
    RateUsConfiguration GetRateUsConfig();
}
