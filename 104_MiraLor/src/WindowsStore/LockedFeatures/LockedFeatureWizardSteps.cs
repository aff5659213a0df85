/*
 * nameof makes the constant equal to its own name, "LockedFeaturePrompt", fixed at compile time.
 */
namespace MiraLor.WindowsStore.LockedFeatures;

#nullable enable

public static class LockedFeatureWizardSteps
{
    public const string LockedFeaturePrompt = nameof(LockedFeaturePrompt);
}
