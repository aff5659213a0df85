/*
 * Columns of a user principal row; unlike every other column set here, each ColumnType passes true
 * as its second argument.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public enum UserPrincipalColumn
    {
        [ColumnType(typeof(ulong), true)]
        Id = 1,
        [ColumnType(typeof(string), true)]
        Principal = 2,
        [ColumnType(typeof(string), true)]
        PrincipalRoot = 4,
        [ColumnType(typeof(bool), true)]
        IsCurrentPrincipal = 8
    }
}
