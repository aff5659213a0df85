/*
 * Holds which push channels are on, whether a web upgrade plan is offered, and the store product
 * IDs for in-app purchases, with ready-made defaults for the UWP and WPF builds. The settings
 * class is marked for data-contract serialization, while its nested product-ID class carries
 * Json.NET attributes. Equality compares every flag and all three IDs by value.
 */
using System;
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace OfficeSuite.TagManager.Synchronizer
{
    [Serializable]
    public class InAppsConfig
    {
        /// <summary>
        /// Required.Always makes Json.NET throw on deserialization when this key is missing or
        /// null; the monthly ID below has no such rule and may be absent.
        /// </summary>
        [JsonProperty("personal50yearly", Required = Required.Always)]
        public string Personal50Yearly { get; set; }
        [JsonProperty("personal1000yearly", Required = Required.Always)]
        public string Personal1000Yearly { get; set; }
        [JsonProperty("personal1000monthly")]
        public string Personal1000Monthly { get; set; }
    }


    [DataContract(Name = "SynchronizerConfiguration", Namespace = "http://quarefen.com")]
    public class SynchronizerConfiguration
    {
        /// <summary>
        /// Built once, so every caller gets the same instance; since all setters are public, a
        /// change made through it is seen by every other user.
        /// </summary>
        public static SynchronizerConfiguration DefaultUwp { get; } = new SynchronizerConfiguration()
        {
            UsePubNub = false,
            UseFirebase = true,
            InApps = new InAppsConfig()
            {
                Personal50Yearly = "com.quarefen.telrezo.windows.uwp.personal50.yearly",
                Personal1000Yearly = "com.quarefen.telrezo.windows.uwp.personal1000.yearly",
                Personal1000Monthly = "com.quarefen.telrezo.windows.uwp.personal1000.monthly"
            },
            WebUpgradePlanAvailable = false,
        };

        /// <summary>
        /// Same flags as the UWP default; only the product IDs differ.
        /// </summary>
        public static SynchronizerConfiguration DefaultWpf { get; } = new SynchronizerConfiguration()
        {
            UsePubNub = false,
            UseFirebase = true,
            InApps = new InAppsConfig()
            {
                Personal50Yearly = "com.quarefen.telrezo.windows.personal50.9.99.notrial.yearly",
                Personal1000Yearly = "com.quarefen.telrezo.windows.personal1000.49.99.notrial.yearly",
                Personal1000Monthly = "com.quarefen.telrezo.windows.personal1000.6.99.notrial.monthly"
            },
            WebUpgradePlanAvailable = false,
        };

        public override bool Equals(object obj)
        {
            var x = obj as SynchronizerConfiguration;
            // Null or any other type gives false instead of throwing.
            if (x == null)
                return false;
            return x.WebUpgradePlanAvailable == WebUpgradePlanAvailable
                && x.UsePubNub == UsePubNub
                && x.UseFirebase == UseFirebase
                && x.InApps.Personal50Yearly == this.InApps.Personal50Yearly
                && x.InApps.Personal1000Yearly == this.InApps.Personal1000Yearly
                && x.InApps.Personal1000Monthly == this.InApps.Personal1000Monthly;
        }

        [DataMember(Name = "UsePubNub")]
        public bool UsePubNub { get; set; }

        [DataMember(Name = "UseFirebase")]
        public bool UseFirebase { get; set; }

        [DataMember(Name = "WebUpgradePlanAvailable")]
        public bool WebUpgradePlanAvailable { get; set; }

        [DataMember(Name = "InApps")]
        public InAppsConfig InApps { get; set; }
    }
}
