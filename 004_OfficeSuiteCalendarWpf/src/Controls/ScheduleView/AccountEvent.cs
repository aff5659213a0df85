/*
 * Immutable pairing of an account with the untyped event arguments that belong to it, both set
 * only by the constructor.
 */
using System;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Calendar.Wpf.Controls.ScheduleView
{
    internal class AccountEvent

    {
        public AccountEvent(Account account, EventArgs args)
        {
            Account = account;
            Args = args;
        }

        public Account Account { get; }

        public EventArgs Args { get; }
    }
}
