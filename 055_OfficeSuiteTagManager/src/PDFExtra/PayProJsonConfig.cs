using System;

using Newtonsoft.Json;

namespace OfficeSuite.TagManager.PDFExtra
{
    /// <summary>
    /// Describes the PayPro Json configuration.
    /// </summary>
    [Serializable]
    public class PayProJsonConfig
    {
        /// <summary>
        /// == true if the payPro feature is enabled
        /// </summary>
        [JsonProperty(PropertyName = "isEnabled", Required = Required.Always)]
        public bool IsEnabled
        {
            // Marked Required.Always, so a payload without "isEnabled" fails deserialization
            // instead of defaulting to false.
            get;
            set;
        }

        /// <summary>
        /// AB test group name. Can be omitted/null/empty
        /// </summary>
        [JsonProperty(PropertyName = "abTestGroup", Required = Required.Default)]
        public string ABTestgroup
        {
            get;
            set;
        }

        /// <summary>
        /// Redirect URL for subscription creation after payment success. Mandatory
        /// </summary>
        [JsonProperty(PropertyName = "redirectURL", Required = Required.Always)]
        public string RedirectURL
        {
            // Required.Always rejects a missing key, but an explicit JSON null still passes and
            // leaves this null.
            get;
            set;
        }
        
        /// <summary>
        /// Checkout url used to redirect users to pay. Mandatory
        /// </summary>
        [JsonProperty(PropertyName = "checkoutURL", Required = Required.Always)]
        public string CheckoutURL
        {
            // Same rule as RedirectURL: the key must be present, though its value may still be
            // null.
            get;
            set;
        }
    }
}
