/*
 * Columns of a contact URL row: ulong Id and ContactId, the Url string and a string Purpose.
 */
using OfficeSuite.Contacts.Storage;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public enum ContactUrlColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,
        [ColumnType(typeof(ulong), false)]
        ContactId = 2,
        [ColumnType(typeof(string), false)]
        Url = 4,
        [ColumnType(typeof(string), false)]
        Purpose = 8
    }
}
