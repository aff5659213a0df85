/*
 * Store kinds numbered in ranges with gaps: application and mail stores 1 to 4, calendar and
 * settings 10 to 12, contacts 20 and 21.
 */
namespace OfficeSuite.Organizer.Storage.Enums
{
    public enum DbContextType
    {
        None,
        ApplicationStore,
        MailAccountStore,
        MailAccountPartContentStore,
        MailAccountIndexStore,
        CalendarAccountStore = 10,
        AccountSettingsStore = 11,
        CalendarAccountIndexStore = 12,        

        ContactsAccountStore = 20,
        ContactsAccountIndexStore = 21,
        /// <summary>
        /// Aliases that share the values of the two contacts stores, so they compare equal to them.
        /// </summary>
        Contacts = ContactsAccountStore,
        ContactsIndex = ContactsAccountIndexStore
    }
}
