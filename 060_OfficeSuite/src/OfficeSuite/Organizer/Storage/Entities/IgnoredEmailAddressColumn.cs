/*
 * Columns of an ignored email address entry, numbered as distinct powers of two (1, 2, 4), each
 * with its value type.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Organizer.Storage.Entities
{
    public enum IgnoredEmailAddressColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,

        [ColumnType(typeof(string), false)]
        DisplayName = 2,

        [ColumnType(typeof(string), false)]
        Email = 4
    }

}
