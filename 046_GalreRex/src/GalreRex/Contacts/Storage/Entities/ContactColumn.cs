/*
 * Describes the columns of the main contact row and pairs each member with the stored type given
 * in its ColumnType attribute. Besides plain strings it has enum-typed columns (SyncFlag, Kind,
 * ClassificationType, Gender) and nullable DateTime columns, which is why the common enums and the
 * vCard parser types are imported.
 */
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Contacts.VCardParser.Types;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public enum ContactColumn
    {
        [ColumnType(typeof(ulong), false)]
        Id = 1,
        [ColumnType(typeof(ulong), false)]
        FolderId = 2,
        [ColumnType(typeof(string), false)]
        RemoteId = 4,
        [ColumnType(typeof(string), false)]
        ComponentIdentifier = 8,
        [ColumnType(typeof(string), false)]
        RemoteVersionId = 16,
        /// <summary>
        /// IContactRepository filters contacts by the value held in this column, both for a match
        /// and for a mismatch.
        /// </summary>
        [ColumnType(typeof(SyncFlag), false)]
        SyncFlag = 32,
        [ColumnType(typeof(ulong), false)]
        LocalVersion = 64,
        [ColumnType(typeof(Kind), false)]
        Type = 128,
        [ColumnType(typeof(ClassificationType), false)]
        Class = 256,
        [ColumnType(typeof(string), false)]
        Prefix = 512,
        [ColumnType(typeof(string), false)]
        FirstName = 1024,
        [ColumnType(typeof(string), false)]
        MiddleName = 2048,
        [ColumnType(typeof(string), false)]
        LastName = 4096,
        [ColumnType(typeof(string), false)]
        Suffix = 8192,
        [ColumnType(typeof(string), false)]
        DisplayName = 16384,
        [ColumnType(typeof(string), false)]
        NickName = 32768,
        /// <summary>
        /// Nullable DateTime, so a contact may store no birthday; Anniversary uses the same type.
        /// </summary>
        [ColumnType(typeof(DateTime?), false)]
        Birthday = 65536,
        [ColumnType(typeof(Gender), false)]
        Gender = 131072,
        [ColumnType(typeof(string), false)]
        FileAs = 262144,
        [ColumnType(typeof(string), false)]
        Comment = 524288,
        [ColumnType(typeof(string), false)]
        Description = 1048576,
        [ColumnType(typeof(string), false)]
        Organization = 2097152,
        [ColumnType(typeof(string), false)]
        Title = 4194304,
        [ColumnType(typeof(DateTime?), false)]
        Anniversary = 8388608,
        [ColumnType(typeof(string), false)]
        Department = 16777216,
        [ColumnType(typeof(string), false)]
        TimeZone = 33554432,
        [ColumnType(typeof(string), false)]
        FbUrl = 67108864,
        /// <summary>
        /// This highest value, 134217728, is 2 to the 27th; all 28 values are distinct powers of
        /// two and fit in the default int base type, leaving room for three more before 2 to the
        /// 31st overflows it.
        /// </summary>
        [ColumnType(typeof(string), false)]
        Categories = 134217728
    }
}
