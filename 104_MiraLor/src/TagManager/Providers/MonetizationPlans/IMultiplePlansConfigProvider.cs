/*
 * Contract returning the multiple-plans monetization configuration.
 */
using OfficeSuite.TagManager.MultiplePlans;

namespace MiraLor.TagManager.Providers.MonetizationPlans;

public interface IMultiplePlansConfigProvider
{
    MultiplePlansConfiguration GetMultiplePlansConfig();
}
