/*
 * Maps ContactImage rows to entities for the shared DataRepository base, with no lookups of its
 * own beyond what the base class offers. Content is handled as a string column both when read and
 * when written, Extension as a nullable string and IsEmbedded as a boolean. Reads use the
 * positions in ColumnToIndexMap. Writes use the names from CreateMap and the values from GetValue,
 * and AddToModificationGroups queues only the columns the base class reports as modified.
 */
namespace OfficeSuite.Contacts.Storage.Repositories
{
    using System.Collections.Generic;
    using System.Data;
    using OfficeSuite.Contacts.Storage.Entities;
    using OfficeSuite.Organizer.Data;

    [AutoGenerateRepository("ContactImage")]
    internal class ContactImageRepository : DataRepository<ContactImage, ContactImageColumn>
    {
        /// <summary>
        /// Stays null until ColumnToIndexMap is first read, then holds the built map.
        /// </summary>
        private Dictionary<ContactImageColumn, int>? columnToIndexMap;

        public ContactImageRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.ItemCaching) :
            base(dataContext, options)
        {
        }

        /// <summary>
        /// These positions must agree with CreateItem: ContactId at 1, Content at 2, Extension at 3
        /// and IsEmbedded at 4.
        /// </summary>
        protected override Dictionary<ContactImageColumn, int> ColumnToIndexMap => this.columnToIndexMap ??= new Dictionary<ContactImageColumn, int>
            {
                [ContactImageColumn.Id] = 0,
                [ContactImageColumn.ContactId] = 1,
                [ContactImageColumn.Content] = 2,
                [ContactImageColumn.Extension] = 3,
                [ContactImageColumn.IsEmbedded] = 4,
            };

        protected override ulong GetColumnValue(ContactImageColumn column) => (ulong)column;

        protected override ContactImageColumn GetColumnByValue(ulong column) => (ContactImageColumn)column;

        protected override string TableName => "ContactImage";

        /// <summary>
        /// A row (5, 42, "x", NULL, true) becomes ContactImage(42, "x", null, true), and SetId then
        /// gives it Id 5. IsEmbedded has no IsDBNull check, so a NULL there is not turned into a
        /// default value.
        /// </summary>
        protected override ContactImage CreateItem<TDataReader>(ulong id, TDataReader dataReader)
        {
            var item = new ContactImage((ulong)dataReader.GetInt64(1), !dataReader.IsDBNull(2) ? dataReader.GetString(2) : null!, !dataReader.IsDBNull(3) ? dataReader.GetString(3) : null!, dataReader.GetBoolean(4));
            SetId(item, id);
            return item;
        }

        protected override Dictionary<ContactImageColumn, string> CreateMap() => new Dictionary<ContactImageColumn, string>
            {
                [ContactImageColumn.Id] = "Id",
                [ContactImageColumn.ContactId] = "ContactId",
                [ContactImageColumn.Content] = "Content",
                [ContactImageColumn.Extension] = "Extension",
                [ContactImageColumn.IsEmbedded] = "IsEmbedded",
            };

        /// <summary>
        /// Id has no case and throws NotImplementedException. Null Content or Extension is sent as
        /// DBNull.Value, and the boolean is boxed as it is.
        /// </summary>
        protected override object GetValue(ContactImage item, ContactImageColumn field) => field switch
        {
            ContactImageColumn.ContactId => item.ContactId,
            ContactImageColumn.Content => (object?)item.Content ?? System.DBNull.Value,
            ContactImageColumn.Extension => (object?)item.Extension ?? System.DBNull.Value,
            ContactImageColumn.IsEmbedded => item.IsEmbedded,
            _ => throw new System.NotImplementedException($"Unsupported type ContactImageColumn.{field}"),
        };

        protected override void Set(ContactImage item, in ColumnValue<ContactImageColumn> value) => item.Set(in value);

        /// <summary>
        /// Each modified column is queued on its own under item.Id, so changing only Extension
        /// queues one entry. Id is never queued.
        /// </summary>
        protected override void AddToModificationGroups(ContactImage item, ModificationGrouping<ContactImageColumn> modificationGrouping)
        {
            if (IsModified(item, (ulong)ContactImageColumn.ContactId))
            {
                modificationGrouping.Add(item.Id, ContactImageColumn.ContactId, item.ContactId);
            }

            if (IsModified(item, (ulong)ContactImageColumn.Content))
            {
                modificationGrouping.Add(item.Id, ContactImageColumn.Content, item.Content);
            }

            if (IsModified(item, (ulong)ContactImageColumn.Extension))
            {
                modificationGrouping.Add(item.Id, ContactImageColumn.Extension, item.Extension);
            }

            if (IsModified(item, (ulong)ContactImageColumn.IsEmbedded))
            {
                modificationGrouping.Add(item.Id, ContactImageColumn.IsEmbedded, item.IsEmbedded);
            }
        }

        /// <summary>
        /// The reader is returned unchanged and columnsToRead is not used, so its columns must
        /// follow the positions in ColumnToIndexMap.
        /// </summary>
        protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params ContactImageColumn[] columnsToRead) => dbDataReader;
    }
}
