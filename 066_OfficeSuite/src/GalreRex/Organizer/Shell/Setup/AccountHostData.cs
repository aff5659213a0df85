/*
 * Holds the mail and calendar host settings matched for one host. Either may be null, and the
 * one-argument constructors leave the other side null.
 */
using JetBrains.Annotations;
using GalreRex.Calendar.Common.DataTransfer;
using GalreRex.Mail.Common.DataTransfer;

namespace GalreRex.Organizer.Shell.Setup
{
    public class AccountHostData
    {
        [CanBeNull]
        public MailHostData MailHostData { get; }

        [CanBeNull]
        public CalendarHostData CalendarHostData { get; }

        public AccountHostData(MailHostData mailHostData)
        {
            MailHostData = mailHostData;
        }

        public AccountHostData(CalendarHostData calendarHostData)
        {
            CalendarHostData = calendarHostData;
        }

        public AccountHostData(MailHostData mailHostData, CalendarHostData calendarHostData)
        {
            MailHostData = mailHostData;
            CalendarHostData = calendarHostData;
        }

        /// <summary>
        /// True when either side supports OAuth. A null side counts as false, so an instance with
        /// both sides null gives false.
        /// </summary>
        public bool SupportsOAuth => (MailHostData?.SupportsOAuth ?? false) || (CalendarHostData?.SupportsOAuth ?? false);
    }
}
