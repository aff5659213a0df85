using System.Globalization;
using System.Text.RegularExpressions;

namespace MiraLor.WebServices
{
	public static class PlanExtensions
	{
		public static bool HasTrial(this Plan plan)
		{
			return plan.TrialPeriod > 0;
		}

		/// <summary>
		/// Matches the first number in a formatted price, including inner spaces, dots, commas and
		/// apostrophes, so "1 299,99 €" becomes "0 €".
		/// </summary>
		private static readonly Regex FormattedAmount = new Regex(@"\d(?:[\d\s.,'’]*\d)?");

		/// <summary>
		/// A blank intro monthly text falls back to the discounted monthly price, which may be
		/// null.
		/// </summary>
		public static string GetMontlyDiscountedPriceFormated(this Plan planInfo)
		{
			if (!string.IsNullOrWhiteSpace(planInfo.Price.IntroPriceMonthlyFormatted))
			{
				return planInfo.Price.IntroPriceMonthlyFormatted;
			}
			return planInfo.Price.PricePerMonthWithDiscount;
		}
		/// <summary>
		/// A blank intro text falls back to the sell price.
		/// </summary>
		public static string GetDiscountedPriceFormated(this Plan planInfo)
		{

			if (!string.IsNullOrWhiteSpace(planInfo.Price.IntroPriceFormatted))
			{
				return planInfo.Price.IntroPriceFormatted;
			}
			return planInfo.Price.SellPriceFormated;
		}

		public static string GetZeroPriceFormated(this Plan planInfo)
		{
			// Replaces only the first match, keeping the currency symbol and layout.
			return FormattedAmount.Replace(planInfo.Price.SellPriceFormated, "0", 1);
		}

		/// <summary>
		/// A null IntroPrice falls back to Sell; an intro price of 0 is returned as is.
		/// </summary>
		/// <summary>
		/// The amount written in place of the number in the plan's sell price, keeping its currency
		/// symbol, layout and decimal separator: "€69,99" and 79.98 give "€79,98".
		/// </summary>
		public static string FormatLikeSellPrice(this Plan planInfo, decimal amount)
		{
			string sellPrice = planInfo.Price.SellPriceFormated ?? string.Empty;
			Match number = FormattedAmount.Match(sellPrice);
			Match fraction = Regex.Match(number.Value, @"([.,])(\d{1,2})$");
			string text = fraction.Success
				? amount.ToString("F" + fraction.Groups[2].Length, CultureInfo.InvariantCulture).Replace(".", fraction.Groups[1].Value)
				: decimal.Round(amount).ToString(CultureInfo.InvariantCulture);
			return number.Success
				? sellPrice.Substring(0, number.Index) + text + sellPrice.Substring(number.Index + number.Length)
				: text;
		}

		public static decimal GetDiscountedPrice(this Plan planInfo)
		{
			if(!planInfo.Price.IntroPrice.HasValue)
			{
				return planInfo.Price.Sell;
			}
			return (decimal)planInfo.Price.IntroPrice;
		}
	}
}
