/*
 * Declares a source-generated System.Text.Json context that serializes OpenCartArguments with
 * camelCase property names. It also declares an immutable event-args type carrying the four values
 * of an open-cart request.
 */
using System;
using System.Text.Json.Serialization;

namespace MiraLor.Promotions.UI
{
    [JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
    [JsonSerializable(typeof(OpenCartArguments))]
    internal partial class OpenCartArgumentsJsonSerializerContext : JsonSerializerContext
    {
    }
}

namespace MiraLor.Promotions.UI.PromotionControl
{
    public class OpenCartEventArgs : EventArgs
    {
        /// <summary>
        /// The four strings are stored exactly as passed, including the trial flag, with no
        /// parsing, trimming or null checks.
        /// </summary>
        public OpenCartEventArgs(string discountCode,
                                 string source,
                                 string hasTrial,
                                 string inAppId)
        {
            DiscountCode = discountCode;
            Source = source;
            HasTrial = hasTrial;
            InAppId = inAppId;
        }

        public string DiscountCode { get; }

        public string Source { get; }

        public string HasTrial { get; }

        public string InAppId { get; }
    }
}
