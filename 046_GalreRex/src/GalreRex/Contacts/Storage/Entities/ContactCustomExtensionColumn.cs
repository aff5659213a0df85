/*
 * Columns of a custom-extension row: ulong Id, the owning ContactId, and the extension text as one
 * string.
 */
using OfficeSuite.Contacts.Storage;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public enum ContactCustomExtensionColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,
        [ColumnType(typeof(ulong), false)]
        ContactId = 2,
        [ColumnType(typeof(string), false)]
        CustomExtension = 4
    }
}
