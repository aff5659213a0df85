/*
 * Subscription tiers; Undefined is 0, so an unset value defaults to it.
 */
namespace OfficeSuite.Mail.Common.Interfaces
{
    public enum SubscriptionType
    {
        Undefined = 0,

        Free = 1,

        Premium = 2
    }
}
