using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.TagManager.ViewMode
{
	/// <summary>
	/// GarnoVia: Class used for deserialization
	/// </summary>
	[Serializable]
	public class MicrosoftStoreViewModeJsonConfig : ViewModeJsonConfig
	{
		/// <summary>
		/// In App field
		/// </summary>
		[JsonPropertyName("InApp")] public string InApp { get; set; }
	}
}
