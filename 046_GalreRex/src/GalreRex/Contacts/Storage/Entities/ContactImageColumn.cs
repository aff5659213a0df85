using GalreRex.Contacts.Storage;
using GalreRex.Organizer.Data;

namespace GalreRex.Contacts.Storage.Entities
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
