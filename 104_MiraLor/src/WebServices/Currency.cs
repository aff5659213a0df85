/*
 * Pricing response currency; Json.NET rejects a missing or null code.
 */
using Newtonsoft.Json;
using System;

namespace MiraLor.WebServices
{
	[Serializable]
	public class Currency
	{
		[JsonProperty(PropertyName = "code", Required = Required.Always)]
		public string Code { get; set; }
	}
}
