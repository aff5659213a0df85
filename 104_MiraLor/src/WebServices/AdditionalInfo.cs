/*
 * Plan display details that Json.NET reads from a pricing plan's "additionalInfo" object. Each
 * Required.Always key must be present and non-null, or deserialization throws a
 * JsonSerializationException. The intro-price period fields and the description are optional.
 * IntroPricePeriodCount is nullable, so an absent count stays null instead of 0.
 */
using Newtonsoft.Json;
using System;

namespace MiraLor.WebServices
{
	[Serializable]
	public class AdditionalInfo
	{
		[JsonProperty(PropertyName = "name", Required = Required.Always)]
		public string Name { get; set; }
		[JsonProperty(PropertyName = "displayName", Required = Required.Always)]
		public string PlanDisplayName { get; set; }
		[JsonProperty(PropertyName = "color", Required = Required.Always)]
		public string Color { get; set; }
		[JsonProperty(PropertyName = "devicesPC", Required = Required.Always)]
		public int DevicesPC { get; set; }
		[JsonProperty(PropertyName = "devicesMobile", Required = Required.Always)]
		public int DevicesMobile { get; set; }
		[JsonProperty(PropertyName = "numberOfAccounts", Required = Required.Always)]
		public int NumberOfAccounts { get; set; }
		[JsonProperty(PropertyName = "storageInBytes", Required = Required.Always)]
		public long StorageInBytes { get; set; }
		[JsonProperty(PropertyName = "purchaseProduct", Required = Required.Always)]
		public string PurchaseProduct { get; set; }
		[JsonProperty(PropertyName = "introPricePeriodUnit")]
		public string IntroPricePeriodUnit { get; set; }
		[JsonProperty(PropertyName = "introPricePeriodCount")]
		public int? IntroPricePeriodCount { get; set; }
		[JsonProperty(PropertyName = "description")]
		public string Description { get; set; }
	}
}
