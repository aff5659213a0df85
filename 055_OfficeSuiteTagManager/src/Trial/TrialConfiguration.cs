namespace OfficeSuite.TagManager.Trial
{
	/// <summary>
	/// Trial configuration class
	/// </summary>
	public class TrialConfiguration
	{
		/// <summary>
		/// Constructor with all settings
		/// </summary>
		/// <param name="isTrialEnabled">Is Trial Enabled</param>
		/// <param name="startTrialFirstDisplay">Start trial on first display</param>
		/// <param name="standaloneTrial">StandaloneTrial</param>
		/// <param name="trialWithoutCardConfig">Trial without a payment card (off when none is given)</param>
		public TrialConfiguration(bool isTrialEnabled, int startTrialFirstDisplay, StandaloneTrial standaloneTrial, TrialWithoutCardConfiguration trialWithoutCardConfig = null)
		{
			// The standalone trial is stored as given, so it can be null only through this
			// constructor.
			this.IsTrialEnabled = isTrialEnabled;
			this.StartTrialFirstDisplay = startTrialFirstDisplay;
			this.StandaloneTrial = standaloneTrial;
			this.TrialWithoutCardConfig = trialWithoutCardConfig ?? TrialWithoutCardConfiguration.Default;
		}

		/// <summary>
		/// Constructor without standalone trial
		/// </summary>
		/// <param name="isTrialEnabled">Is Trial Enabled</param>
		/// <param name="startTrialFirstDisplay">Start trial on first display</param>
		public TrialConfiguration(bool isTrialEnabled, int startTrialFirstDisplay) : this(isTrialEnabled, startTrialFirstDisplay, new StandaloneTrial(false, string.Empty))
		{
		}

		/// <summary>
		/// Constructor with only StandaloneTrialInApp
		/// </summary>
		/// <param name="standaloneTrialInApp">Standalone Recommended InApp id</param>
		public TrialConfiguration(string standaloneTrialInApp) : this(true, 0, new StandaloneTrial(true, standaloneTrialInApp))
		{
		}

		/// <summary>
		/// Default Instance
		/// </summary>
		public static TrialConfiguration Default { get; } = new TrialConfiguration(true, 0,
			new StandaloneTrial(false, string.Empty));

		/// <summary>
		/// Default PDF Extra Trial Instance 
		/// </summary>
		public static TrialConfiguration DefaultPdfExtra { get; } = new TrialConfiguration(true, 0,
			new StandaloneTrial(false, string.Empty));

		/// <summary>
		/// Is Trial Enabled
		/// </summary>
		public bool IsTrialEnabled { get; }

		/// <summary>
		/// Start trial on first display
		/// </summary>
		public int StartTrialFirstDisplay { get; }

		/// <summary>
		/// Standalone trial configuration
		/// </summary>
		public StandaloneTrial StandaloneTrial { get; }

		/// <summary>
		/// Trial without a payment card
		/// </summary>
		public TrialWithoutCardConfiguration TrialWithoutCardConfig { get; }
	}
}
