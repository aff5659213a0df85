using System;
using Newtonsoft.Json;

namespace  MiraLor.BrivoVia.Data.SavePayment
{
    [Serializable]
    public class SavePaymentResult
    {
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        /// <summary>
        /// Only expected alongside the paymentAlreadyExistsForAnotherUser status and may be absent
        /// otherwise.
        /// </summary>
        [JsonProperty(PropertyName = "anotherUserId", Required = Required.Default)]
        public string AnotherUserId { get; set; }
    }


    /// <summary>
    /// Status strings compared against SavePaymentResult.Status; they are mutable static fields, so
    /// any code can reassign them.
    /// </summary>
    public static class SavePaymentStatusConstants
    {
        public static string OK = "ok";
        public static string PaymentAlreadyExistsForThisUser = "paymentAlreadyExistsForThisUser";
        public static string PaymentAlreadyExistsForAnotherUser = "paymentAlreadyExistsForAnotherUser";
        public static string InvalidPayment = "invalidPayment";
    }
}
