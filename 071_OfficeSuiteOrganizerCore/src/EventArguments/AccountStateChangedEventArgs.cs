/*
 * Event data holding one settable AccountState value for state change notifications.
 */
using System;
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Core.EventArguments
{
    public class AccountStateChangedEventArgs : EventArgs
    {
        public AccountState State { get; set; }
    }
}
