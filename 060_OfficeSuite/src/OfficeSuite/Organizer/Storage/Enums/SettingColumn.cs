/*
 * Columns of a key-value setting row, numbered 1, 2 and 4, with key and value stored as strings.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Organizer.Storage.Enums
{
    public enum SettingColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,

        [ColumnType(typeof(string), false)]
        Key = 2,

        [ColumnType(typeof(string), false)]
        Value = 4
    }
}
