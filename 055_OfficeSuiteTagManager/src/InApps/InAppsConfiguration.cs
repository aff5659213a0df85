/*
 * Holds in-app product identifiers and a discount code in two shapes. The data-contract class is
 * the app-side model, and the Json.NET class describes the downloaded JSON. A converter copies the
 * JSON shape field for field into the model.
 */
namespace OfficeSuite.TagManager.InApps;

using System.Runtime.Serialization;
using Newtonsoft.Json;

[DataContract(Name = "InAppsConfiguration", Namespace = "http://quarefen.com")]
public class InAppsConfiguration
{
    [DataMember(Name = "InAppYearly")]
    public string InAppYearly { get; set; }

    [DataMember(Name = "InAppOneOff")]
    public string InAppOneOff { get; set; }

    [DataMember(Name = "InAppUltimatePersonal")]
    public string InAppUltimatePersonal { get; set; }

    [DataMember(Name = "DiscountCode")]
    public string DiscountCode { get; set; }

    /// <summary>
    /// Fallback values. The get-only property returns one shared instance, so setting a property on
    /// it changes what every later caller sees.
    /// </summary>
    public static InAppsConfiguration DefaultPdfExtra { get; } = new InAppsConfiguration()
    {
        InAppYearly = "com.quarefen.pdfextra.windows.personal-noconvert.49.99.14trial.yearly",
        InAppOneOff = "com.quarefen.pdfextra.windows.pdf-extra-windows-one-off-2024.99.99.notrial.oneoff",
        InAppUltimatePersonal = "com.quarefen.pdfextra.windows.personal-ultimate.149.99.14trial.yearly",
        DiscountCode = "BIGMNEY",
    };
}

[System.Serializable]
public class InAppsJsonConfig
{
    /// <summary>
    /// Required.Always makes Json.NET throw when this key is missing or null.
    /// </summary>
    [JsonProperty(PropertyName = "InAppYearly", Required = Required.Always)]
    public string InAppYearly { get; set; }

    [JsonProperty(PropertyName = "InAppOneOff", Required = Required.Always)]
    public string InAppOneOff { get; set; }

    [JsonProperty(PropertyName = "InAppUltimatePersonal", Required = Required.Always)]
    public string InAppUltimatePersonal { get; set; }

    /// <summary>
    /// Unlike the other three keys, DiscountCode may be absent from the JSON, which leaves it null.
    /// </summary>
    [JsonProperty(PropertyName = "DiscountCode", Required = Required.Default)]
    public string DiscountCode { get; set; }
}
