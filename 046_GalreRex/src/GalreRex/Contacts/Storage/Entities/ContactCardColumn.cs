/*
 * Lists the four columns of a contact card row: ulong Id and ContactId, plus string Content and
 * Version, each typed through ColumnType.
 */
using OfficeSuite.Contacts.Storage;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public enum ContactCardColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,
        [ColumnType(typeof(ulong), false)]
        ContactId = 2,
        [ColumnType(typeof(string), false)]
        Content = 4,
        [ColumnType(typeof(string), false)]
        Version = 8
    }
}
