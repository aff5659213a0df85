/*
 * Carries the personal data for an account's mail side, calendar side or both. The one-argument
 * constructors leave the other property null.
 */
using JetBrains.Annotations;
using GalreRex.Calendar.Wpf.Models;
using GalreRex.Mail.Wpf.Models;

namespace GalreRex.Organizer.Shell.Setup
{
    public class AccountPersonalData
    {
        [CanBeNull]
        public EmailPersonalData MailPersonalData { get; }

        [CanBeNull]
        public CalendarPersonalData CalendarPersonalData { get; }

        public AccountPersonalData(EmailPersonalData mailPersonalData)
        {
            MailPersonalData = mailPersonalData;
        }

        public AccountPersonalData(CalendarPersonalData calendarPersonalData)
        {
            CalendarPersonalData = calendarPersonalData;
        }

        /// <summary>
        /// Neither argument is checked, so either property can still end up null here.
        /// </summary>
        public AccountPersonalData(EmailPersonalData mailPersonalData, CalendarPersonalData calendarPersonalData)
        {
            MailPersonalData = mailPersonalData;
            CalendarPersonalData = calendarPersonalData;
        }
    }
}
