/*
 * Prices of one plan as the pricing service returns them, both as formatted display strings and as
 * decimals. Json.NET enforces three levels here. Required.Always keys must be present and
 * non-null, and Required.AllowNull keys must be present but may be null. The remaining keys may be
 * absent, which leaves decimals at 0 and nullable intro values null.
 */
using Newtonsoft.Json;
using System;

namespace MiraLor.WebServices
{
	[Serializable]
	public class Price
    {
        [JsonProperty(PropertyName="monthlyFormatted", Required=Required.AllowNull)]
        public string PricePerMonthWithDiscount { get; set;}

        [JsonProperty(PropertyName = "monthlyFullFormatted", Required = Required.AllowNull)]
        public string PricePerMonth { get; set; }

        [JsonProperty(PropertyName="fullFormatted", Required=Required.Always)]
        public string FullPrice { get; set; }

        [JsonProperty(PropertyName = "sellFormatted", Required = Required.Always)]
        public string SellPriceFormated { get; set; }

        /// <summary>
        /// The sell price (the full price less the discount) under the name the plan pages and the PayPro checkout use.
        /// </summary>
        [JsonIgnore]
        public string FullPriceWithDiscount { get => SellPriceFormated; set => SellPriceFormated = value; }

        /// <summary>
        /// Null here marks a discount code the plan is not configured for, which GetPlansInfo
        /// reports for Briveria.
        /// </summary>
        [JsonProperty(PropertyName = "discountValue", Required = Required.AllowNull)]
        public string Discount { get; set; }

        [JsonProperty(PropertyName = "discountType", Required = Required.AllowNull)]
        public string DiscountType { get; set; }

        [JsonProperty(PropertyName = "monthlyFull", Required = Required.AllowNull)]
        public string PricePerMonthNotFormatted { get; set; }

        /// <summary>
        /// Sell and Full stay 0 when absent, so GetDiscountedPrice returns 0 for a plan with
        /// neither a sell price nor an intro price.
        /// </summary>
        [JsonProperty(PropertyName = "sell")]
        public decimal Sell { get; set; }
        
        [JsonProperty(PropertyName = "full")]
        public decimal Full { get; set; }

        /// <summary>
        /// Null means there is no intro offer, so GetDiscountedPrice uses Sell instead. The
        /// formatted helpers likewise fall back when IntroPriceFormatted or
        /// IntroPriceMonthlyFormatted is null, empty or whitespace.
        /// </summary>
        [JsonProperty(PropertyName = "introPrice")]
		public decimal? IntroPrice { get; set; }

		[JsonProperty(PropertyName = "introPriceFormatted")]
		public string IntroPriceFormatted { get; set; }

        [JsonProperty(PropertyName = "introPriceMonthly")]
		public decimal? IntroPriceMonthly { get; set; }

		[JsonProperty(PropertyName = "introPriceMonthlyFormatted")]
		public string IntroPriceMonthlyFormatted { get; set; }

        [JsonProperty(PropertyName = "introPriceDiscount")]
		public decimal? IntroPriceDiscount { get; set; }

		[JsonProperty(PropertyName = "introPriceDiscountFormatted")]
		public string IntroPriceDiscountFormatted { get; set; }
    }
}
