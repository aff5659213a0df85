/*
 * Carries the account that an account event is about to its handlers.
 */
using System;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Core
{
    public class AccountEventArgs : EventArgs
    {
        public Account Account { get; set; }
    }
}
