/*
 * Looks up known host settings: account data by e-mail address, contacts data by host, and whether
 * calendar data exists.
 */
using OfficeSuite.Contacts.Common.DataTransfer;

namespace OfficeSuite.Organizer.Wpf.Setup
{
    public interface IAccountHostDataProvider
    {
        AccountHostData GetHostDataMatch(string email);
        ContactsHostData GetContactsHostDataMatch(string host);
        bool HasCalendarHostDataMatch(string email);
    }
}
