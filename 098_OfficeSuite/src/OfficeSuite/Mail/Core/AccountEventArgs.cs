/*
 * Carries the affected Account to event handlers as an EventArgs payload.
 */
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Mail.Core {
    using System;

    public class AccountEventArgs:EventArgs
    {
        public Account Account { get; set; }
    }
}
