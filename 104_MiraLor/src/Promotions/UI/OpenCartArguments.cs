/*
 * Event data that carries the cart-opening values as immutable strings, each set once in the
 * constructor.
 */
using System.Text.Json.Serialization;
using System;

namespace MiraLor.Promotions.UI
{
    class OpenCartArguments: EventArgs
    {
        public OpenCartArguments(string discountCode, string source, string hasTrial, string inAppId)
        {
            DiscountCode = discountCode;
            Source = source;
            HasTrial = hasTrial;
            InAppId = inAppId;
        }

        public string DiscountCode { get; }
        
        public string Source { get; }

        /// <summary>
        /// Although HasTrial is a string, JSON serialization handles it through
        /// BooleanToStringConverter.
        /// </summary>
        [JsonConverter(typeof(BooleanToStringConverter))]
        public string HasTrial { get; }

        public string InAppId { get; }
    }
}
