/*
 * Adds to ViewModeJsonConfig an in-app identifier that must be present and non-null.
 */
using System;
using Newtonsoft.Json;

namespace OfficeSuite.TagManager.ViewMode
{
	[Serializable]
	public class UwpViewModeJsonConfig : ViewModeJsonConfig
	{
		[JsonProperty(PropertyName = "InApp", Required = Required.Always)]
		public string InApp { get; set; }
	}
}
