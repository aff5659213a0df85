/*
 * Holds the current user and raises an event when the subscription type changes.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    using System;

    public interface IUserManager
    {
        IUser User { get; }

        event EventHandler<SubscriptionTypeChangedEventArgs> SubscriptionTypeChanged;
    }
}
