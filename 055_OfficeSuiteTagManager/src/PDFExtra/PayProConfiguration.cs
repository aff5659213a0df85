using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.PDFExtra
{
    /// <summary>
    /// Describes the payPro configuration.
    /// </summary>
    [DataContract(Name = "PayProConfiguration", Namespace = "http://quarefen.com")]
    public class PayProConfiguration
    {
        /// <summary>
        /// Used to keep a default configuration.
        /// </summary>
        public static PayProConfiguration Default => new()
        {
            IsEnabled = false,
        };

        /// <summary>
        /// Feature switch read after serialization; a fresh instance and Default both leave it
        /// false until a payload sets it.
        /// </summary>
        [DataMember(Name = "IsEnabled")]
        public bool IsEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Keeps the A/B test group, or null.
        /// </summary>
        [DataMember(Name = "ABTestGroup")]
        public string ABTestGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Address used after a successful payment, copied from the JSON config; no default is set,
        /// so it stays null until configured.
        /// </summary>
        [DataMember(Name = "RedirectURL")]
        public string RedirectURL
        {
            get;
            set;
        }

        /// <summary>
        /// Checkout address the user is sent to for payment; null in Default, so callers that open
        /// it need a configured value.
        /// </summary>
        [DataMember(Name = "CheckoutURL")]
        public string CheckoutURL
        {
            get;
            set;
        }
    }
}
