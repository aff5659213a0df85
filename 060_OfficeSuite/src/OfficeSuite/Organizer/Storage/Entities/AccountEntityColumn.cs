/*
 * Account columns with their value types; Guid follows Id and so equals 2.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Organizer.Storage.Entities
{
    public enum AccountEntityColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,

        [ColumnType(typeof(string), false)]
        Guid
    }
}
