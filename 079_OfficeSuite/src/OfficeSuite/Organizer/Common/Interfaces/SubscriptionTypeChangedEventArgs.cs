/*
 * Event data carrying a SubscriptionType that the raiser sets.
 */
using System;

namespace OfficeSuite.Organizer.Common.Interfaces
{
    public class SubscriptionTypeChangedEventArgs : EventArgs
    {
        public SubscriptionType SubscriptionType { get; set; }
    }
}
