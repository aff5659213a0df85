namespace MiraLor.WebServices
{
    /// <summary>
    /// The checkout server's pricing and trial-consumption answers, as one client serves both.
    /// </summary>
    public interface ICheckoutService : IPricingInfoService, ITrialConsumptionService
    {
    }
}
