/*
 * Columns of a contact group row: ulong Id and FolderId, with string Name and Notes.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public enum GroupColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,
        [ColumnType(typeof(ulong), false)]
        FolderId = 2,
        [ColumnType(typeof(string), false)]
        Name = 4,
        [ColumnType(typeof(string), false)]
        Notes = 8,
    }
}
