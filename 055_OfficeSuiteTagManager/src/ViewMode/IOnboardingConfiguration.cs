namespace OfficeSuite.TagManager.ViewMode;

/// <summary>
/// Configuration interface for the Onboarding feature.
/// </summary>
public interface IOnboardingConfiguration
{
    /// <summary>
    /// Gets a value indicating whether the welcome onboarding should be shown.
    /// </summary>
    bool ShowWelcomeOnboarding { get; }

    /// <summary>
    /// Gets a value indicating whether the dialog can be closed by the user.
    /// </summary>
    bool IsDialogClosable { get; }

    /// <summary>
    /// Gets a value indicating whether the paywall activate should be shown.
    /// </summary>
    bool ShowPaywallActivate { get; }
}
