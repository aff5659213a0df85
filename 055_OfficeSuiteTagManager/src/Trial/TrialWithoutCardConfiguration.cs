/*
 * Read-only pair of a trial-without-card flag and its in-app identifier; Default disables the
 * trial and sets the identifier to string.Empty, not null.
 */
namespace OfficeSuite.TagManager.Trial
{
	public class TrialWithoutCardConfiguration
	{
		public TrialWithoutCardConfiguration(
			bool isTrialWithoutCardEnabled, string trialWithoutCardInApp)
		{
			IsTrialWithoutCardEnabled = isTrialWithoutCardEnabled;
			TrialWithoutCardInApp = trialWithoutCardInApp;
		}

		public bool IsTrialWithoutCardEnabled { get; }

		public string TrialWithoutCardInApp { get; }

		public static TrialWithoutCardConfiguration Default { get; } =
			new TrialWithoutCardConfiguration(false, string.Empty);
	}
}
