/*
 * JSON feature map carried by ExpiredSubscription under its "userBenefitsExpired" key.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class ExpiredBenefits
	{
		[JsonPropertyName("features")]
		public Dictionary<string, string> Features { get; set; }
	}
}
