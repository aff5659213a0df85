/*
 * Subscription tiers, with Undefined as the zero default.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public enum SubscriptionType
    {
        Undefined,
        Free,
        Premium
    }
}
