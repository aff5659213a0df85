/*
 * Maps rows of the ContactCustomExtension table to ContactCustomExtension entities for the shared
 * DataRepository base. Reads go through CreateItem, which takes each field from the reader
 * position given in ColumnToIndexMap. Writes use three members: CreateMap supplies column names,
 * GetValue supplies parameter values, and AddToModificationGroups queues only the changed fields.
 * The column enum and its ulong value convert by plain casts, so the base class and IsModified
 * depend on the enum's numeric values staying stable.
 */
namespace OfficeSuite.Contacts.Storage.Repositories
{
    using System.Collections.Generic;
    using System.Data;
    using OfficeSuite.Contacts.Storage.Entities;
    using OfficeSuite.Organizer.Data;

    [AutoGenerateRepository("ContactCustomExtension")]
    internal class ContactCustomExtensionRepository : DataRepository<ContactCustomExtension, ContactCustomExtensionColumn>
    {
        /// <summary>
        /// Stays null until ColumnToIndexMap is first read, then holds the built map for the life
        /// of the repository.
        /// </summary>
        private Dictionary<ContactCustomExtensionColumn, int>? columnToIndexMap;

        public ContactCustomExtensionRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.ItemCaching) :
            base(dataContext, options)
        {
        }

        /// <summary>
        /// These positions must agree with the ordinals CreateItem reads: ContactId at 1 and
        /// CustomExtension at 2.
        /// </summary>
        protected override Dictionary<ContactCustomExtensionColumn, int> ColumnToIndexMap => this.columnToIndexMap ??= new Dictionary<ContactCustomExtensionColumn, int>
            {
                [ContactCustomExtensionColumn.Id] = 0,
                [ContactCustomExtensionColumn.ContactId] = 1,
                [ContactCustomExtensionColumn.CustomExtension] = 2,
            };

        protected override ulong GetColumnValue(ContactCustomExtensionColumn column) => (ulong)column;

        protected override ContactCustomExtensionColumn GetColumnByValue(ulong column) => (ContactCustomExtensionColumn)column;

        protected override string TableName => "ContactCustomExtension";

        /// <summary>
        /// Id at position 0 is not read here. The caller passes it, and SetId assigns it after
        /// construction. A NULL CustomExtension becomes a null reference despite the non-nullable
        /// annotation.
        /// </summary>
        protected override ContactCustomExtension CreateItem<TDataReader>(ulong id, TDataReader dataReader)
        {
            var item = new ContactCustomExtension((ulong)dataReader.GetInt64(1), !dataReader.IsDBNull(2) ? dataReader.GetString(2) : null!);
            SetId(item, id);
            return item;
        }

        protected override Dictionary<ContactCustomExtensionColumn, string> CreateMap() => new Dictionary<ContactCustomExtensionColumn, string>
            {
                [ContactCustomExtensionColumn.Id] = "Id",
                [ContactCustomExtensionColumn.ContactId] = "ContactId",
                [ContactCustomExtensionColumn.CustomExtension] = "CustomExtension",
            };

        /// <summary>
        /// Id has no case, so asking for it throws NotImplementedException. A null CustomExtension
        /// is sent as DBNull.Value.
        /// </summary>
        protected override object GetValue(ContactCustomExtension item, ContactCustomExtensionColumn field) => field switch
        {
            ContactCustomExtensionColumn.ContactId => item.ContactId,
            ContactCustomExtensionColumn.CustomExtension => (object?)item.CustomExtension ?? System.DBNull.Value,
            _ => throw new System.NotImplementedException($"Unsupported type ContactCustomExtensionColumn.{field}"),
        };

        protected override void Set(ContactCustomExtension item, in ColumnValue<ContactCustomExtensionColumn> value) => item.Set(in value);

        /// <summary>
        /// Each changed column is queued under item.Id, and Id itself is never queued. Values go in
        /// as the properties hold them, without the DBNull substitution that GetValue does.
        /// </summary>
        protected override void AddToModificationGroups(ContactCustomExtension item, ModificationGrouping<ContactCustomExtensionColumn> modificationGrouping)
        {
            if (IsModified(item, (ulong)ContactCustomExtensionColumn.ContactId))
            {
                modificationGrouping.Add(item.Id, ContactCustomExtensionColumn.ContactId, item.ContactId);
            }

            if (IsModified(item, (ulong)ContactCustomExtensionColumn.CustomExtension))
            {
                modificationGrouping.Add(item.Id, ContactCustomExtensionColumn.CustomExtension, item.CustomExtension);
            }
        }

        /// <summary>
        /// The reader is returned unchanged whatever columnsToRead asks for, so its columns must
        /// already sit at the positions in ColumnToIndexMap.
        /// </summary>
        protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params ContactCustomExtensionColumn[] columnsToRead) => dbDataReader;
    }
}
