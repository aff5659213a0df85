/*
 * JSON shape of one plan: a level, a type label, yearly and monthly in-app identifiers, a display
 * name and a best-value flag.
 */
using System;
using Newtonsoft.Json;

namespace OfficeSuite.TagManager.Data.Json
{
	[Serializable]
	public class Plan
	{
		/// <summary>
		/// Level, Type and YearlyInApp use Required.Always, so Newtonsoft rejects JSON where any of
		/// them is absent or null. The other properties keep their defaults when missing.
		/// </summary>
		[JsonProperty(PropertyName = "Level", Required = Required.Always)]
		public int Level { get; set; }

		[JsonProperty(PropertyName = "Type", Required = Required.Always)]
		public string Type { get; set; }

		[JsonProperty(PropertyName = "YearlyInApp", Required = Required.Always)]
		public string YearlyInApp { get; set; }

		[JsonProperty(PropertyName = "MonthlyInApp")]
		public string MonthlyInApp { get; set; }

		[JsonProperty(PropertyName = "Name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "IsBestValue")]
		public bool IsBestValue { get; set; }
	}
}
