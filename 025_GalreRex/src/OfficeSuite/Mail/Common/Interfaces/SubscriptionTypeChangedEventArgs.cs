/*
 * Event data carrying a subscription type for a change notification.
 */
using System;

namespace OfficeSuite.Mail.Common.Interfaces
{
    public class SubscriptionTypeChangedEventArgs : EventArgs
    {
        public SubscriptionType SubscriptionType { get; set; }
    }
}
