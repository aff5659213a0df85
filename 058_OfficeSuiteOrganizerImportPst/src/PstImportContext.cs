/*
 * Holds the options for one PST import run: which item kinds to import, the target accounts, the
 * starting mail folder, and whether calendars and contacts go into one default folder. It also
 * holds flags recording which kinds were imported.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Import.Pst
{
    public class PstImportContext
    {
        public PstImportContext(bool importMessages, bool importEvents, bool importContacts, IMailAccount mailAccount, ICalendarAccount calendarAccount, IContactsAccount contactsAccount, ulong startMailFolderId, bool importAllCalendarsAndContactsIntoDefaultFolder)
        {
            MailAccount = mailAccount;
            CalendarAccount = calendarAccount;
            ContactsAccount = contactsAccount;
            // Each import switch is true only when requested and its target account is present, so
            // a missing account turns that kind off.
            ImportMessages = importMessages && MailAccount != null;
            ImportEvents = importEvents && CalendarAccount != null;
            ImportContacts = importContacts && ContactsAccount != null;
            StartMailFolderId = startMailFolderId;
            ImportAllCalendarsAndContactsIntoDefaultFolder = importAllCalendarsAndContactsIntoDefaultFolder && contactsAccount.ProtocolType == Common.Enums.ProtocolType.None; // the local account's protocol (a later Organizer names it Organizer)
        }
        public IMailAccount MailAccount { get; }
        public ICalendarAccount CalendarAccount { get; }
        public IContactsAccount ContactsAccount { get; }
        public bool ImportMessages { get; }
        public bool ImportEvents { get; }
        public bool ImportContacts { get; }
        /// <summary>
        /// Task import is always off.
        /// </summary>
        public bool ImportTasks => false;
        public ulong StartMailFolderId { get; }
        public bool ImportAllCalendarsAndContactsIntoDefaultFolder { get; }
        /// <summary>
        /// Unlike the other properties these have setters, so they can be changed after
        /// construction to record results.
        /// </summary>
        public bool ContactsImported { get; set; }
        public bool EventsImported { get; set; }
        public bool MessagesImported { get; set; }
    }
}
