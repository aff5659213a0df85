/*
 * Maps ContactEmail rows to entities and adds two lookups by contact. The constructor registers a
 * prepared query under the name "FindEmailsByIdAndPreference". FindEmailsByIdAndPreference later
 * runs that query by the same name, passing its values in the order the query's Where clauses were
 * built. FindEmailsById uses the base Find on ContactId instead. Reading, writing and change
 * tracking follow the same pattern as the other repositories: CreateItem reads by position,
 * CreateMap gives column names, GetValue gives parameter values and AddToModificationGroups queues
 * changed fields.
 */
namespace OfficeSuite.Contacts.Storage.Repositories
{
    using System.Collections.Generic;
    using System.Data;
    using OfficeSuite.Contacts.Storage.Entities;
    using OfficeSuite.Contacts.Storage.RepositoryInterfaces;
    using OfficeSuite.Organizer.Data;

    [AutoGenerateRepository("ContactEmail")]
    public class ContactEmailRepository : DataRepository<ContactEmail, ContactEmailColumn>, IContactEmailRepository
    {
        /// <summary>
        /// Stays null until ColumnToIndexMap is first read, then keeps the built map.
        /// </summary>
        private Dictionary<ContactEmailColumn, int>? columnToIndexMap;

        public ContactEmailRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.ItemCaching) :
            base(dataContext, options)
        {
            // FindEmailsByIdAndPreference needs this command to exist, so it is registered during
            // construction, before any lookup can run.
            this.CreatePrepareCommands();
        }

        private void CreatePrepareCommands()
        {
            // The two SqlParameter.Next placeholders are filled from the value array in
            // FindEmailsByIdAndPreference in the order written here: ContactId first, then
            // Preference.
            var findEmailsByIdAndPreference = new QueryBuilder<ContactEmailColumn>()
                .Select(this.SelectPreparedCommandFields)
                .Where(ContactEmailColumn.ContactId, MatchOperator.Equal, SqlParameter.Next)
                .And()
                .Where(ContactEmailColumn.Preference, MatchOperator.Equal, SqlParameter.Next)
                .Build();

            this.AddPreparedCommand("FindEmailsByIdAndPreference", findEmailsByIdAndPreference);
        }

        /// <summary>
        /// The values must follow the Where order: contactId, then preference. For contactId 42 and
        /// preference 1, only rows with both ContactId 42 and Preference 1 match. The command name
        /// must equal the string passed to AddPreparedCommand.
        /// </summary>
        public IReadOnlyList<ContactEmail> FindEmailsByIdAndPreference(ulong contactId, int preference)
        {
            return this.Read(ce => this.ExecuteReadPreparedCommand("FindEmailsByIdAndPreference", ce, new object[]
                {
                    contactId,
                    preference,
                }));
        }

        /// <summary>
        /// Filters on ContactId alone, so it returns rows of every Preference for that contact.
        /// </summary>
        public IReadOnlyList<ContactEmail> FindEmailsById(ulong contactId)
        {
            return this.Find(ContactEmailColumn.ContactId, contactId);
        }

        /// <summary>
        /// These positions must agree with the ordinals read in CreateItem, from ContactId at 1 to
        /// Preference at 4.
        /// </summary>
        protected override Dictionary<ContactEmailColumn, int> ColumnToIndexMap => this.columnToIndexMap ??= new Dictionary<ContactEmailColumn, int>
            {
                [ContactEmailColumn.Id] = 0,
                [ContactEmailColumn.ContactId] = 1,
                [ContactEmailColumn.Email] = 2,
                [ContactEmailColumn.Purpose] = 3,
                [ContactEmailColumn.Preference] = 4,
            };

        protected override ulong GetColumnValue(ContactEmailColumn column) => (ulong)column;

        protected override ContactEmailColumn GetColumnByValue(ulong column) => (ContactEmailColumn)column;

        protected override string TableName => "ContactEmail";

        protected override ContactEmail CreateItem<TDataReader>(ulong id, TDataReader dataReader)
        {
            // A row (7, 42, "x", NULL, 1) becomes ContactEmail(42, "x", null, 1), and SetId then
            // gives it Id 7. Preference is read without an IsDBNull check, so that column is
            // expected never to hold NULL.
            var item = new ContactEmail((ulong)dataReader.GetInt64(1), !dataReader.IsDBNull(2) ? dataReader.GetString(2) : null!, !dataReader.IsDBNull(3) ? dataReader.GetString(3) : null!, dataReader.GetInt32(4));
            SetId(item, id);
            return item;
        }

        protected override Dictionary<ContactEmailColumn, string> CreateMap() => new Dictionary<ContactEmailColumn, string>
            {
                [ContactEmailColumn.Id] = "Id",
                [ContactEmailColumn.ContactId] = "ContactId",
                [ContactEmailColumn.Email] = "Email",
                [ContactEmailColumn.Purpose] = "Purpose",
                [ContactEmailColumn.Preference] = "Preference",
            };

        /// <summary>
        /// Id has no case and throws NotImplementedException. A null Email or Purpose goes out as
        /// DBNull.Value. ContactId and Preference are value types and are boxed as they are.
        /// </summary>
        protected override object GetValue(ContactEmail item, ContactEmailColumn field) => field switch
        {
            ContactEmailColumn.ContactId => item.ContactId,
            ContactEmailColumn.Email => (object?)item.Email ?? System.DBNull.Value,
            ContactEmailColumn.Purpose => (object?)item.Purpose ?? System.DBNull.Value,
            ContactEmailColumn.Preference => item.Preference,
            _ => throw new System.NotImplementedException($"Unsupported type ContactEmailColumn.{field}"),
        };

        protected override void Set(ContactEmail item, in ColumnValue<ContactEmailColumn> value) => item.Set(in value);

        /// <summary>
        /// Each changed column adds its own entry under item.Id; an item with only Purpose changed
        /// adds one entry. Id is never queued, and null strings are passed without DBNull
        /// substitution.
        /// </summary>
        protected override void AddToModificationGroups(ContactEmail item, ModificationGrouping<ContactEmailColumn> modificationGrouping)
        {
            if (IsModified(item, (ulong)ContactEmailColumn.ContactId))
            {
                modificationGrouping.Add(item.Id, ContactEmailColumn.ContactId, item.ContactId);
            }

            if (IsModified(item, (ulong)ContactEmailColumn.Email))
            {
                modificationGrouping.Add(item.Id, ContactEmailColumn.Email, item.Email);
            }

            if (IsModified(item, (ulong)ContactEmailColumn.Purpose))
            {
                modificationGrouping.Add(item.Id, ContactEmailColumn.Purpose, item.Purpose);
            }

            if (IsModified(item, (ulong)ContactEmailColumn.Preference))
            {
                modificationGrouping.Add(item.Id, ContactEmailColumn.Preference, item.Preference);
            }
        }

        /// <summary>
        /// The reader is returned unchanged and columnsToRead is not used, so its columns must
        /// match ColumnToIndexMap.
        /// </summary>
        protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params ContactEmailColumn[] columnsToRead) => dbDataReader;
    }
}
