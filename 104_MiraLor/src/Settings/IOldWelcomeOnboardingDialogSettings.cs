/*
 * Holds whether the welcome onboarding has been displayed.
 */
namespace MiraLor.Settings
{
    public interface IOldWelcomeOnboardingDialogSettings
    {
        bool IsOnboardingDisplayed { get; set; }
    }
}
