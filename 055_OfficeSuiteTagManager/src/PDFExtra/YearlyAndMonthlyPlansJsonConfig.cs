/*
 * Json.NET shape of the plans settings; the flag's JSON name is PascalCase, the group's camelCase.
 */
using Newtonsoft.Json;
using System;

namespace OfficeSuite.TagManager.PDFExtra
{
	[Serializable]
	public class YearlyAndMonthlyPlansJsonConfig
	{
		/// <summary>
		/// Deserialization throws if this is absent or null.
		/// </summary>
		[JsonProperty(PropertyName = "ShowYearlyAndMonthlyPlans", Required = Required.Always)]
		public bool ShowYearlyAndMonthlyPlans { get; set; }

		[JsonProperty(PropertyName = "abTestGroup", Required = Required.Default)]
		public string ABTestgroup { get; set; }
	}
}
