using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.TagManager.ViewMode
{
	/// <summary>
	/// GarnoVia: Class used for deserialization
	/// </summary>
	[Serializable]
	public class ViewModeJsonConfig
	{
		/// <summary>
		/// Id of the AB Test Group
		/// </summary>
		[JsonPropertyName("abTestGroup")]
		public string AbTestGroup { get; set; }

		/// <summary>
		/// View Mode Toggle
		/// </summary>
		[JsonPropertyName("enableViewMode")]
		public bool EnableViewMode { get; set; }

		/// <summary>
		/// Sign In To Edit Toggle
		/// </summary>
		[JsonPropertyName("signInToEdit")]
		public bool SignInToEdit { get; set; }

		/// <summary>
		/// Show Onboarding Toggle
		/// </summary>
		[JsonPropertyName("showOnboarding")]
		public bool ShowOnboarding { get; set; }
	}
}
