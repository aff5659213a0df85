/*
 * Lists billing period units for plans; None is the zero default.
 */
namespace QuareFen.Constants.Monetization
{
    public enum BillingPeriodUnit
    {
        None,
        Monthly,
        Yearly,
        OneOff,
        Weekly
    }
}
