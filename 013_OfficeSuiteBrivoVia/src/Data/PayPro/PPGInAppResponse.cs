/*
 * Data contracts that Newtonsoft.Json fills from JSON. PPGInfo maps string keys to PPGInAppInfo
 * entries, and each entry holds billing, trial, account, storage, device-count and product-id
 * values. Each JsonProperty fixes the camelCase JSON key, so renaming a C# property leaves the
 * wire format unchanged.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

#pragma warning disable

namespace OfficeSuite.BrivoVia.Data.PayPro
{
    [Serializable]
    public class PPGInAppInfo
    {
        [JsonProperty(PropertyName = "billingPeriod")]
        public string BillingPeriod { get; set; }

        [JsonProperty(PropertyName = "trialPeriod")]
        public long TrialPeriod { get; set; }


        [JsonProperty(PropertyName = "numberOfAccounts")]
        public int NumberOfAccounts { get; set; }

        /// <summary>
        /// A long holds byte counts above int's limit of 2,147,483,647; for example, 5 GB is
        /// 5,368,709,120.
        /// </summary>
        [JsonProperty(PropertyName = "storageInBytes")]
        public long StorageInBytes { get; set; }

        [JsonProperty(PropertyName = "displayDevicesPC")]
        public int DisplayDevicesPC { get; set; }

        [JsonProperty(PropertyName = "displayDevicesMobile")]
        public int DisplayDevicesMobile { get; set; }

        [JsonProperty(PropertyName = "payProProductID")]
        public int PayProProductID { get; set; }
    }

    [Serializable]
    public class PPGInfo
    {
        /// <summary>
        /// When the JSON has no "infoPerInApp" key, this stays null rather than becoming an empty
        /// dictionary.
        /// </summary>
        [JsonProperty(PropertyName = "infoPerInApp")]
        public Dictionary<string, PPGInAppInfo> InfoPerInApp { get; set; }
    }
}
