/*
 * Bundles the mail and optional calendar personal data for an account; both are read-only once
 * constructed.
 */
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Mail.Wpf.Models;

namespace OfficeSuite.Organizer.App.Setup
{
    public class AccountPersonalData
    {
        public EmailPersonalData MailPersonalData { get; }
        public CalendarPersonalData CalendarPersonalData { get; }

        /// <summary>
        /// Leaves CalendarPersonalData null, so consumers must handle an account with only a mail
        /// part.
        /// </summary>
        public AccountPersonalData(EmailPersonalData mailPersonalData)
        {
            MailPersonalData = mailPersonalData;
        }

        public AccountPersonalData(
            EmailPersonalData mailPersonalData,
            CalendarPersonalData calendarPersonalData)
        {
            MailPersonalData = mailPersonalData;
            CalendarPersonalData = calendarPersonalData;
        }
    }
}
