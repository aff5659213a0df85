/*
 * Store rate-us configuration source with a Changed event for refreshes.
 */
using OfficeSuite.TagManager.RateUs;

namespace MiraLor.TagManager.Providers.RateUs;

public interface IStoreRateUsConfigurationProvider : IChangeable
{
    StoreRateUsConfiguration GetStoreRateUsConfig();
}
