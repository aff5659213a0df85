using GalreRex.Contacts.Storage;
using GalreRex.Organizer.Data;

namespace GalreRex.Contacts.Storage.Entities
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
