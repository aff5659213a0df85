/*
 * Gives the current user and raises an event when the subscription type changes.
 */
using System;

namespace OfficeSuite.Mail.Common.Interfaces
{
    public interface IUserManager
    {
        IUser User { get; }

        event EventHandler<SubscriptionTypeChangedEventArgs> SubscriptionTypeChanged;
    }
}
