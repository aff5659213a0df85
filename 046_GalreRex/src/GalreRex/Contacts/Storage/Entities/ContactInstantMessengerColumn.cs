/*
 * Columns of a contact instant-messenger row, typed through ColumnType: ulong keys, then string
 * DisplayName, Uin and Purpose, with no Preference column unlike the email and telephone rows.
 */
using OfficeSuite.Contacts.Storage;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public enum ContactInstantMessengerColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,
        [ColumnType(typeof(ulong), false)]
        ContactId = 2,
        [ColumnType(typeof(string), false)]
        DisplayName = 4,
        [ColumnType(typeof(string), false)]
        Uin = 8,
        [ColumnType(typeof(string), false)]
        Purpose = 16
    }
}
