using OfficeSuite.TagManager.RateUs;

namespace MiraLor.TagManager.Providers.RateUs;

/// <summary>
/// The rate-us configuration that the happy-flow prompt (HappyFlowProcessor) runs on.
/// </summary>
public interface IHappyFlowRateUsConfigurationProvider
{
    RateUsConfiguration GetHappyFlowRateUsConfig();
}
