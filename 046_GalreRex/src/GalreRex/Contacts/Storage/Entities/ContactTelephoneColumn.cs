/*
 * Columns of a contact telephone row; the layout matches the email row, with Telephone in place of
 * Email, a string Purpose and an int Preference.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public enum ContactTelephoneColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,
        [ColumnType(typeof(ulong), false)]
        ContactId = 2,
        [ColumnType(typeof(string), false)]
        Telephone = 4,
        [ColumnType(typeof(string), false)]
        Purpose = 8,
        [ColumnType(typeof(int), false)]
        Preference = 16
    }
}
