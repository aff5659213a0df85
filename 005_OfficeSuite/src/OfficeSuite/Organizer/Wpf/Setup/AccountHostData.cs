using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Mail.Common.DataTransfer;

namespace OfficeSuite.Organizer.Wpf.Setup
{
    /// <summary>
    /// The known server settings of an account's host: its mail part, its calendar part, or both; either
    /// may be null when the host is not known for that service.
    /// </summary>
    public class AccountHostData
    {
        public AccountHostData(MailHostData mailHostData, CalendarHostData calendarHostData)
        {
            MailHostData = mailHostData;
            CalendarHostData = calendarHostData;
        }

        public MailHostData MailHostData { get; }

        public CalendarHostData CalendarHostData { get; }

        /// <summary>
        /// True if either the mail or the calendar host signs in with OAuth.
        /// </summary>
        public bool SupportsOAuth => (MailHostData?.SupportsOAuth ?? false) || (CalendarHostData?.SupportsOAuth ?? false);
    }
}
