/*
 * Columns of a contact image row: the image Content is stored as a string next to its string
 * Extension and a bool IsEmbedded flag.
 */
using OfficeSuite.Contacts.Storage;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public enum ContactImageColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,
        [ColumnType(typeof(ulong), false)]
        ContactId = 2,
        [ColumnType(typeof(string), false)]
        Content = 4,
        [ColumnType(typeof(string), false)]
        Extension = 8,
        [ColumnType(typeof(bool), false)]
        IsEmbedded = 16
    }
}
