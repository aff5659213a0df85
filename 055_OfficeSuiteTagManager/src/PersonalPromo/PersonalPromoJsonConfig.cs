using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace OfficeSuite.TagManager.PersonalPromo
{
    [Serializable]
    public class PersonalPromoJsonConfig
    {
        /// <summary>
        /// Whether the personal promo is enabled or not.
        /// </summary>
        [JsonProperty(PropertyName = "IsEnabled", Required = Required.Always)]
        public bool IsEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the discount code.
        /// </summary>
        [JsonProperty(PropertyName = "DiscountCode", Required = Required.Always)]
        public string DiscountCode
        {
            get;
            set;
        }

        /// <summary>
        /// The percentage of the discount.
        /// </summary>
        [JsonProperty(PropertyName = "DiscountPercentage", Required = Required.Always)]
        public string DiscountPercentage
        {
            // A string in the payload; it must hold a whole number, because conversion uses
            // int.Parse.
            get;
            set;
        }

        /// <summary>
        /// The promotional days.
        /// </summary>
        [JsonProperty(PropertyName = "PromotionalDays", Required = Required.Always)]
        public string PromotionalDays
        {
            // A list of day numbers separated by commas or spaces, such as "1, 3, 7".
            get;
            set;
        }
    }
}
