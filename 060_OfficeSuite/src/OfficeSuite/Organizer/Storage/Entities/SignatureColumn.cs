/*
 * Signature columns numbered 1, 2, 4 and 8, each attribute naming the type of value stored.
 */
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Storage.Entities
{
    public enum SignatureColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,

        [ColumnType(typeof(string), false)]
        Name = 2,

        /// <summary>
        /// Type holds SignatureFlags values, so one signature can carry several flags.
        /// </summary>
        [ColumnType(typeof(SignatureFlags), false)]
        Type = 4,

        [ColumnType(typeof(string), false)]
        Content = 8
    }

}
