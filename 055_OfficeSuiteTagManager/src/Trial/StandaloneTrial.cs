namespace OfficeSuite.TagManager.Trial
{
	/// <summary>
	/// Standalone Trial Configuration
	/// </summary>
	public class StandaloneTrial
	{
		/// <summary>
		/// Default Constructor
		/// </summary>
		/// <param name="isEnabled">Standalone Trial enabled</param>
		/// <param name="inApp">Recommended Plan InApp</param>
		public StandaloneTrial(bool isEnabled, string inApp)
		{
			// A null inApp is stored as is; no check is made.
			this.IsEnabled = isEnabled;
			this.InApp = inApp;
		}

		/// <summary>
		/// Is Standalone Trial enabled
		/// </summary>
		public bool IsEnabled { get; }

		/// <summary>
		/// Recommended Plan InApp
		/// </summary>
		public string InApp { get; }
	}
}
