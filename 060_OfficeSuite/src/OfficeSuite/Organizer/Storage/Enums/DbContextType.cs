/*
 * Names the eight storage contexts, application-wide and per account, that migration steps and
 * migration services are tagged with.
 */
namespace OfficeSuite.Organizer.Storage.Enums
{
    public enum DbContextType
    {
        ApplicationStore,
        MailAccountStore,
        AccountSettingsStore,
        MailAccountIndexStore,
        CalendarAccountStore,
        CalendarAccountIndexStore,
        ContactsAccountStore,
        ContactsAccountIndexStore
    }
}
