/*
 * Event arguments that carry a single account, fixed at construction and exposed read-only.
 */
using System;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Calendar.Wpf.Controls.ScheduleView
{
    internal class RemovingAccountEventArgs : EventArgs
    {
        public RemovingAccountEventArgs(Account account)
        {
            Account = account;
        }

        public Account Account { get; }
    }
}
