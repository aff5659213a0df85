/*
 * Exposes the user's subscription type.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IUser
    {
        SubscriptionType SubscriptionType { get; }
    }
}
