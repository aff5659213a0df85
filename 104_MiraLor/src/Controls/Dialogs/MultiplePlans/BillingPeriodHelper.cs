/*
 * Classifies billing period strings against BillingPeriodConstants using ordinal, case-insensitive
 * comparison, so "Monthly" and "MONTHLY" both count as monthly. ToBillingPeriod maps a string to
 * the BillingPeriodUnit enum and falls back to None for null or unrecognized input.
 */
using System;
using QuareFen.Constants.Monetization;

namespace MiraLor.Controls.Dialogs.MultiplePlans;

public class BillingPeriodHelper
{
    public static bool IsMonthly(string billingPeriod)
    {
        return string.Equals(billingPeriod, BillingPeriodConstants.Monthly, StringComparison.OrdinalIgnoreCase);
    }

    public static bool IsYearly(string billingPeriod)
    {
        return string.Equals(billingPeriod, BillingPeriodConstants.Yearly, StringComparison.OrdinalIgnoreCase);
    }
    
    public static bool IsOneOff(string billingPeriod)
    {
        return string.Equals(billingPeriod, BillingPeriodConstants.OneOff, StringComparison.OrdinalIgnoreCase);
    }

    public static bool IsWeekly(string billingPeriod)
    {
        return string.Equals(billingPeriod, BillingPeriodConstants.Weekly, StringComparison.OrdinalIgnoreCase);
    }
    /// <summary>
    /// Any value other than one-off counts as a subscription, including null, empty or unrecognized
    /// strings; for example "daily" gives true.
    /// </summary>
    public static bool IsSubscription(string billingPeriod)
    {
        return !IsOneOff(billingPeriod);
    }
    public static BillingPeriodUnit ToBillingPeriod(string billingPeriod)
    {
        if (IsMonthly(billingPeriod)) return BillingPeriodUnit.Monthly;
        if (IsYearly(billingPeriod)) return BillingPeriodUnit.Yearly;
        if (IsOneOff(billingPeriod)) return BillingPeriodUnit.OneOff;
        if (IsWeekly(billingPeriod)) return BillingPeriodUnit.Weekly;

        return BillingPeriodUnit.None;
    }
}
