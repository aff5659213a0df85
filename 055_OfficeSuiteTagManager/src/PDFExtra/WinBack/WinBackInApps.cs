/*
 * Win-back offer data, meaning a discount code and two in-app identifiers. It comes in a
 * data-contract form and a Json.NET form whose property names match.
 */
namespace OfficeSuite.TagManager.PDFExtra.WinBack;

using System.Runtime.Serialization;
using Newtonsoft.Json;

[DataContract(Name = "WinBackInApps", Namespace = "http://quarefen.com")]
public class WinBackInApps
{
    [DataMember(Name = "DiscountCode")]
    public string DiscountCode { get; set; }

    [DataMember(Name = "UltimateInApp")]
    public string UltimateInApp { get; set; }

    [DataMember(Name = "PremiumInApp")]
    public string PremiumInApp { get; set; }
}

[System.Serializable]
public class WinBackJsonInApps
{
    /// <summary>
    /// All three JSON keys are required, so Json.NET throws if any is missing or null. This differs
    /// from InAppsJsonConfig, where the discount code is optional.
    /// </summary>
    [JsonProperty(PropertyName = "DiscountCode", Required = Required.Always)]
    public string DiscountCode { get; set; }

    [JsonProperty(PropertyName = "UltimateInApp", Required = Required.Always)]
    public string UltimateInApp { get; set; }

    [JsonProperty(PropertyName = "PremiumInApp", Required = Required.Always)]
    public string PremiumInApp { get; set; }
}
