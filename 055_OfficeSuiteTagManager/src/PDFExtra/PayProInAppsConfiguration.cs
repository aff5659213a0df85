/*
 * PayPro in-app identifier in an app-side data-contract shape and a JSON shape whose
 * lower-camel-case key is mandatory.
 */
namespace OfficeSuite.TagManager.PDFExtra;

using System.Runtime.Serialization;
using Newtonsoft.Json;

[DataContract(Name = "PayProInAppsConfiguration", Namespace = "http://quarefen.com")]
public class PayProInAppsConfiguration
{
    /// <summary>
    /// Expression-bodied, so each read builds a fresh instance, and changing one returned object
    /// leaves later ones untouched.
    /// </summary>
    public static PayProInAppsConfiguration Default => new PayProInAppsConfiguration()
    {
        PersonalInAppId = "com.quarefen.pdfextra.windows.paypro.personal.yearly",
    };

    [DataMember(Name = "PersonalInAppId")]
    public string PersonalInAppId { get; set; }
}

[System.Serializable]
public class PayProInAppsJsonConfig
{
    [JsonProperty(PropertyName = "personalInAppId", Required = Required.Always)]
    public string PersonalInAppId { get; set; }
}
