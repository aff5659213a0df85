/*
 * Maps ContactInstantMessenger rows to entities and offers one lookup of a contact's rows through
 * the base Find on ContactId. Unlike the email repository, its constructor registers no prepared
 * commands. Apart from ContactId, all three data columns are strings that may be NULL in the
 * table. They become null references when read and DBNull.Value when sent through GetValue.
 * ColumnToIndexMap, CreateItem and CreateMap must list the columns in matching positions and
 * names. AddToModificationGroups sends only the changed fields, keyed by the item's Id.
 */
namespace OfficeSuite.Contacts.Storage.Repositories
{
    using System.Collections.Generic;
    using System.Data;
    using OfficeSuite.Contacts.Storage.Entities;
    using OfficeSuite.Contacts.Storage.RepositoryInterfaces;
    using OfficeSuite.Organizer.Data;

    [AutoGenerateRepository("ContactInstantMessenger")]
    internal class ContactInstantMessengerRepository : DataRepository<ContactInstantMessenger, ContactInstantMessengerColumn>, IContactInstantMessengerRepository
    {
        /// <summary>
        /// Stays null until ColumnToIndexMap is first read, then keeps the built map for later
        /// calls.
        /// </summary>
        private Dictionary<ContactInstantMessengerColumn, int>? columnToIndexMap;

        public ContactInstantMessengerRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.ItemCaching) :
            base(dataContext, options)
        {
        }

        /// <summary>
        /// Filters on ContactId alone through the base Find, with no further condition on the other
        /// columns.
        /// </summary>
        public IReadOnlyList<ContactInstantMessenger> FindаInstantMessengersById(ulong contactId)
        {
            return this.Find(ContactInstantMessengerColumn.ContactId, contactId);
        }

        /// <summary>
        /// These positions must agree with CreateItem: ContactId at 1, DisplayName at 2, Uin at 3
        /// and Purpose at 4.
        /// </summary>
        protected override Dictionary<ContactInstantMessengerColumn, int> ColumnToIndexMap => this.columnToIndexMap ??= new Dictionary<ContactInstantMessengerColumn, int>
            {
                [ContactInstantMessengerColumn.Id] = 0,
                [ContactInstantMessengerColumn.ContactId] = 1,
                [ContactInstantMessengerColumn.DisplayName] = 2,
                [ContactInstantMessengerColumn.Uin] = 3,
                [ContactInstantMessengerColumn.Purpose] = 4,
            };

        protected override ulong GetColumnValue(ContactInstantMessengerColumn column) => (ulong)column;

        protected override ContactInstantMessengerColumn GetColumnByValue(ulong column) => (ContactInstantMessengerColumn)column;

        protected override string TableName => "ContactInstantMessenger";

        protected override ContactInstantMessenger CreateItem<TDataReader>(ulong id, TDataReader dataReader)
        {
            // A row (9, 42, "x", NULL, "y") becomes ContactInstantMessenger(42, "x", null, "y"),
            // and SetId then assigns Id 9. Each string column is checked with IsDBNull before
            // GetString is called.
            var item = new ContactInstantMessenger((ulong)dataReader.GetInt64(1), !dataReader.IsDBNull(2) ? dataReader.GetString(2) : null!, !dataReader.IsDBNull(3) ? dataReader.GetString(3) : null!, !dataReader.IsDBNull(4) ? dataReader.GetString(4) : null!);
            SetId(item, id);
            return item;
        }

        protected override Dictionary<ContactInstantMessengerColumn, string> CreateMap() => new Dictionary<ContactInstantMessengerColumn, string>
            {
                [ContactInstantMessengerColumn.Id] = "Id",
                [ContactInstantMessengerColumn.ContactId] = "ContactId",
                [ContactInstantMessengerColumn.DisplayName] = "DisplayName",
                [ContactInstantMessengerColumn.Uin] = "Uin",
                [ContactInstantMessengerColumn.Purpose] = "Purpose",
            };

        /// <summary>
        /// Id has no case and throws NotImplementedException. Any null DisplayName, Uin or Purpose
        /// goes out as DBNull.Value, while ContactId is boxed as it is.
        /// </summary>
        protected override object GetValue(ContactInstantMessenger item, ContactInstantMessengerColumn field) => field switch
        {
            ContactInstantMessengerColumn.ContactId => item.ContactId,
            ContactInstantMessengerColumn.DisplayName => (object?)item.DisplayName ?? System.DBNull.Value,
            ContactInstantMessengerColumn.Uin => (object?)item.Uin ?? System.DBNull.Value,
            ContactInstantMessengerColumn.Purpose => (object?)item.Purpose ?? System.DBNull.Value,
            _ => throw new System.NotImplementedException($"Unsupported type ContactInstantMessengerColumn.{field}"),
        };

        protected override void Set(ContactInstantMessenger item, in ColumnValue<ContactInstantMessengerColumn> value) => item.Set(in value);

        /// <summary>
        /// Each modified column adds its own entry under item.Id, so changing Uin and Purpose adds
        /// two entries. Id is never queued, and null strings are passed without DBNull
        /// substitution.
        /// </summary>
        protected override void AddToModificationGroups(ContactInstantMessenger item, ModificationGrouping<ContactInstantMessengerColumn> modificationGrouping)
        {
            if (IsModified(item, (ulong)ContactInstantMessengerColumn.ContactId))
            {
                modificationGrouping.Add(item.Id, ContactInstantMessengerColumn.ContactId, item.ContactId);
            }

            if (IsModified(item, (ulong)ContactInstantMessengerColumn.DisplayName))
            {
                modificationGrouping.Add(item.Id, ContactInstantMessengerColumn.DisplayName, item.DisplayName);
            }

            if (IsModified(item, (ulong)ContactInstantMessengerColumn.Uin))
            {
                modificationGrouping.Add(item.Id, ContactInstantMessengerColumn.Uin, item.Uin);
            }

            if (IsModified(item, (ulong)ContactInstantMessengerColumn.Purpose))
            {
                modificationGrouping.Add(item.Id, ContactInstantMessengerColumn.Purpose, item.Purpose);
            }
        }

        /// <summary>
        /// The reader is returned as is whatever columnsToRead holds, so its columns must already
        /// be at the positions in ColumnToIndexMap.
        /// </summary>
        protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params ContactInstantMessengerColumn[] columnsToRead) => dbDataReader;
    }
}
