/*
 * Holds a store in-app product id and its A/B test group, serialized as a data contract. The two
 * static presets each pair a trial product id with an empty group. Being get-only properties with
 * initializers, each preset is created once and shared, so setting a property on it changes what
 * every later reader sees.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace OfficeSuite.TagManager
{
    [DataContract(Name = "StoreInAppConfiguration", Namespace = "http://quarefen.com")]
    public class StoreInAppConfiguration
    {
        [DataMember(Name = "InAppId")]
        public string InAppId { get; set; }

        [DataMember(Name = "AbTestGroup")]
        public string AbTestGroup { get; set; }

        public static StoreInAppConfiguration DefaultOfficeSuite { get; } = new StoreInAppConfiguration()
        {
            InAppId = "com.quarefen.officesuite.windows.2022.7d.yearly.trial",
            AbTestGroup = string.Empty,
        };

        public static StoreInAppConfiguration DefaultPdfExtra { get; } = new StoreInAppConfiguration()
        {
            InAppId = "com.quarefen.pdfextra.windows.2022.7d.yearly.trial",
            AbTestGroup = string.Empty,
        };
    }
}
