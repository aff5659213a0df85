/*
 * Holds the purchase details of one plan that are sent on to the cart, and turns the billing
 * period and trial length into duration strings while the object is built. All values are fixed at
 * construction, and only the add-on lists and the discount flag can be set, through initializers.
 */
using QuareFen.Core;
using MiraLor.Controls.Dialogs.MultiplePlans;
using System;
using System.Collections.Generic;
using System.Xml;

namespace MiraLor.BrivoVia.Upgrade
{
	public class CartRedirectParams
	{
		public CartRedirectParams(string purchaseProduct, string billingPeriod, int trialPeriod, string currency, decimal price, long storageSize, bool supportMobileDevices, int quantity)
		{
			PurchaseProduct = purchaseProduct;
			BillingPeriod = GetBillingPeriodInISO8601(billingPeriod);
			TrialPeriod = GetTrialPeriodInISO8601(trialPeriod);
			Currency = currency;
			// The decimal price is stored as a double, so very precise amounts may be rounded.
			Price = (double)price;
			StorageSize = storageSize;
			SupportMobileDevices = supportMobileDevices;
			Quantity = quantity;
		}

		/// <summary>
		/// Same as the full constructor with a quantity of 1.
		/// </summary>
		public CartRedirectParams(string purchaseProduct, string billingPeriod, int trialPeriod, string currency, decimal price, long storageSize, bool supportMobileDevices)
			: this(purchaseProduct, billingPeriod, trialPeriod, currency, price, storageSize, supportMobileDevices, 1) { }

		/// <summary>
		/// The cart parameters of one plan as the pricing service gave it, in the given currency.
		/// </summary>
		public static CartRedirectParams Of(MiraLor.WebServices.Plan plan, MiraLor.WebServices.Currency currency, int quantity) =>
			new CartRedirectParams(plan.AdditionalInfo.PurchaseProduct, plan.BillingPeriod, plan.TrialPeriod, currency.Code, plan.Price.Sell,
				plan.AdditionalInfo.StorageInBytes, plan.AdditionalInfo.DevicesMobile > 0, quantity);

		public string PurchaseProduct { get; }
		public string BillingPeriod { get; }
		public string TrialPeriod { get; }
		public string Currency { get; }
		public double Price { get; }
		public long StorageSize { get; }
		public bool SupportMobileDevices { get; }
		public int Quantity { get; }
		/// <summary>
		/// Both add-on lists start empty rather than null.
		/// </summary>
		public IReadOnlyList<string> AddOns { get; init; } = [];
		public IReadOnlyList<string> SelectedAddOns { get; init; } = [];
		public bool IgnoresGlobalDiscounts { get; init; }

		private string GetTrialPeriodInISO8601(int trialPeriodInDays)
		{
			// Zero days and any count that TimeSpan.FromDays cannot hold both give "P0D".
			// Otherwise, for example, 14 days becomes "P14D".
			if (trialPeriodInDays == 0)
				return "P0D";

			try
			{
				return XmlConvert.ToString(TimeSpan.FromDays(trialPeriodInDays));
			}
			catch(Exception)
			{
				return "P0D";
			}
		}

		private string GetBillingPeriodInISO8601(string billingPeriod)
		{
			// The checks run in this order and the first match wins, and an unrecognised period
			// yields an empty string.
			if (BillingPeriodHelper.IsMonthly(billingPeriod))
				return "P1M";
			else if (BillingPeriodHelper.IsYearly(billingPeriod))
				return "P1Y";
			else if (BillingPeriodHelper.IsOneOff(billingPeriod))
				return "oneoff";
			else if (BillingPeriodHelper.IsWeekly(billingPeriod))
				return "P1W";

			return string.Empty;
		}
	}
}
