/*
 * Step keys for the extend-premium wizard. The first three carry an "ExtendPremium." prefix, while
 * the last two are just their own constant names.
 */
namespace SynchronizerApp.Upgrade;

public static class ExtendPremiumWizardSteps
{
    public const string ExtendPlanPrompt = "ExtendPremium.ExtendPlanPrompt";

    public const string ExtendAnotherStorePlanPrompt = "ExtendPremium.ExtendAnotherStorePlanPrompt";

    public const string ExtendPlanFailed = "ExtendPremium.ExtendPlanFailed";

    public const string AnotherStoreExistingSubscription = nameof(AnotherStoreExistingSubscription);

    public const string SimpleSellPrompt = nameof(SimpleSellPrompt);
}
