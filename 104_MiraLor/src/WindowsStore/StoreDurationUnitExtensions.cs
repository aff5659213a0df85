/*
 * Maps a store duration unit to the application's billing period unit. Month and Year map
 * directly, and every other unit, Week included, becomes Day.
 */
using Windows.Services.Store;
using BillingPeriodUnit = QuareFen.Constants.Monetization.BillingPeriodUnit;

namespace MiraLor.WindowsStore;

public static class StoreDurationUnitExtensions
{
    public static BillingPeriodUnit ToBillingPeriodUnit(this StoreDurationUnit storeDurationUnit)
    {
        return storeDurationUnit switch
        {
            StoreDurationUnit.Month => BillingPeriodUnit.Month,
            StoreDurationUnit.Year => BillingPeriodUnit.Year,
            _ => BillingPeriodUnit.Day
        };
    }
}
