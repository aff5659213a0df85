/*
 * Two shapes of the view-mode settings: ViewModeJsonConfig is read from JSON with both flags
 * required, and ViewModeConfiguration is the data-contract form kept in XML.
 * JsonConfigToViewModeConfigConverter copies the two flags from the first into the second, and
 * Default enables both.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace MiraLor.TagManager.ViewMode
{
	public class JsonConfigToViewModeConfigConverter
	{
		/// <summary>
		/// A null config throws NullReferenceException as soon as its flags are read.
		/// </summary>
		public ViewModeConfiguration Convert(ViewModeJsonConfig config)
		{
			return new ViewModeConfiguration()
			{
				IsViewModeEnabled = config.IsViewModeEnabled,
				IsExtendTrialEnabled = config.IsExtendTrialEnabled
			};
		}
	}

	[Serializable]
	public class ViewModeJsonConfig
	{
		/// <summary>
		/// Required.Always makes Json.NET deserialization fail when this property is absent or
		/// null, rather than leaving it false.
		/// </summary>
		[JsonProperty(PropertyName = "IsViewModeEnabled", Required = Required.Always)]
		public bool IsViewModeEnabled { get; set; }

		[JsonProperty(PropertyName = "IsExtendTrialEnabled", Required = Required.Always)]
		public bool IsExtendTrialEnabled { get; set; }
	}

	[DataContract(Name = "ViewModeConfiguration",
		Namespace = "http://quarefen.com")]
	public class ViewModeConfiguration
	{
		[DataMember(Name = "IsViewModeEnabled")]
		public bool IsViewModeEnabled { get; set; }

		[DataMember(Name = "IsExtendTrialEnabled")]
		public bool IsExtendTrialEnabled { get; set; }

		public static ViewModeConfiguration Default
		{
			get
			{
				return new ViewModeConfiguration
				{
					IsViewModeEnabled = true,
					IsExtendTrialEnabled = true
				};
			}
		}
	}
}
