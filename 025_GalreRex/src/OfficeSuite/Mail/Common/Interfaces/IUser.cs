/*
 * Exposes a user's subscription type as a read-only property.
 */
namespace OfficeSuite.Mail.Common.Interfaces
{
    public interface IUser
    {
        SubscriptionType SubscriptionType { get; }
    }
}
