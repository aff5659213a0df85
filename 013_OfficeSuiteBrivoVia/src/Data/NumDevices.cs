using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	/// <summary>
	/// How many desktop and mobile devices a plan allows.
	/// </summary>
	[Serializable]
	public class NumDevices
	{
		[JsonPropertyName("desktop")]
		public int Desktop { get; set; }

		[JsonPropertyName("mobile")]
		public int Mobile { get; set; }
	}
}
