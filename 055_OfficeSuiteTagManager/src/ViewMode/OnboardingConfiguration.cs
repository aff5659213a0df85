/*
 * Holds three onboarding flags. Default is expression-bodied, so each read returns a new instance
 * and changing ShowWelcomeOnboarding on one does not affect later reads.
 */
namespace OfficeSuite.TagManager.ViewMode
{
	/// <summary>
	/// Onboarding configuration class
	/// </summary>
	public class OnboardingConfiguration : IOnboardingConfiguration
	{
		/// <summary>
		/// The showOnboarding argument sets ShowWelcomeOnboarding.
		/// </summary>
		public OnboardingConfiguration(bool showOnboarding, bool isDialogClosable, bool showPaywallActivate)
		{
			this.ShowWelcomeOnboarding = showOnboarding;
			this.IsDialogClosable = isDialogClosable;
			this.ShowPaywallActivate = showPaywallActivate;
		}

		/// <summary>
		/// Default Instance
		/// </summary>
		public static OnboardingConfiguration Default => new OnboardingConfiguration(false, true, false);

		/// <summary>
		/// This is the only flag that can change after construction.
		/// </summary>
		public bool ShowWelcomeOnboarding { get; set; }

		public bool IsDialogClosable { get; }

		public bool ShowPaywallActivate { get; }
	}
}
