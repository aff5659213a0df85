/*
 * Columns of one group membership row, tied to its group by GroupId.
 */
using OfficeSuite.Organizer.Data;
using System.Data.Common;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public enum GroupContactColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,
        [ColumnType(typeof(ulong), false)]
        GroupId = 2,
        /// <summary>
        /// ContactId and ContactAccountId are nullable, so a member row may carry no contact id
        /// while still holding its own email, display name, organization and title strings.
        /// </summary>
        [ColumnType(typeof(ulong?), false)]
        ContactId = 4,
        [ColumnType(typeof(int?), false)]
        ContactAccountId = 8,
        [ColumnType(typeof(string), false)]
        ContactEmail = 16,
        [ColumnType(typeof(string), false)]
        ContactDisplayName = 32,
        [ColumnType(typeof(string), false)]
        ContactOrganization = 64,
        [ColumnType(typeof(string), false)]
        ContactTitle = 128,
    }
}
