/*
 * Names the columns of a contact address row and gives each one its stored type through
 * ColumnType: two ulong keys, string address parts and an int Preference.
 */
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public enum ContactAddressColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,
        [ColumnType(typeof(ulong), false)]
        ContactId = 2,
        [ColumnType(typeof(string), false)]
        MailingName = 4,
        [ColumnType(typeof(string), false)]
        Street = 8,
        [ColumnType(typeof(string), false)]
        City = 16,
        [ColumnType(typeof(string), false)]
        County = 32,
        [ColumnType(typeof(string), false)]
        Country = 64,
        [ColumnType(typeof(string), false)]
        Zip = 128,
        [ColumnType(typeof(string), false)]
        Purpose = 256,
        [ColumnType(typeof(string), false)]
        ExtendedAddress = 512,
        [ColumnType(typeof(string), false)]
        GEO = 1024,
        [ColumnType(typeof(int), false)]
        Preference = 2048
    }
}
