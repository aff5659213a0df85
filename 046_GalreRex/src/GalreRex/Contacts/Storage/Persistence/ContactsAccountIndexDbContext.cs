/*
 * Holds the search-index tables for one account's contacts and groups on top of a shared data
 * context. The constructor attaches a second data source, then builds one index repository per
 * indexed field, and every repository is given this same context. Contact deletion clears a
 * contact's rows from all 23 contact-field repositories, and group deletion clears the group-name
 * repository. Indexed ids are read back from the full-name and group-name repositories. A raw SQL
 * query can also be run to turn the first result column into account-scoped item ids.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Repositories;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Data.Functions;
using OfficeSuite.Organizer.Storage.Interfaces;
using System.Data;

namespace OfficeSuite.Contacts.Storage.Persistence
{
    /// <summary>
    /// Each repository property is fixed at construction and never replaced, so callers can hold on
    /// to the references.
    /// </summary>
    public class ContactsAccountIndexDbContext : DataContext, IContactsAccountIndexDbContext
    {
        /// <summary>
        /// Only read in ExecuteGetIdsCommand, where it is handed to the caller's factory so every
        /// returned id is tied to this context's account.
        /// </summary>
        private readonly Account account;
        private readonly ILogger logger;

        public ContactsAccountIndexDbContext(IDataSource dataSource, DataConnectionOptions dataConnectionOptions,
            Account account, ILogger logger, IDataSource dataSourceToAttach, IEnumerable<IDbFunction> functions) :
            base(dataSource, dataConnectionOptions, logger, functions)
        {
            // Attach runs before any repository is built, so the attached data source is already
            // in place when this context is handed to them.
            Attach(dataSourceToAttach);
            ContactFirstNameIndexes = new ContactFirstNameIndexRepository(this);
            ContactLastNameIndexes = new ContactLastNameIndexRepository(this);
            ContactFullNameIndexes = new ContactFullNameIndexRepository(this);
            ContactEmailIndexes = new ContactEmailIndexRepository(this);
            ContactCompanyIndexes = new ContactCompanyIndexRepository(this);
            ContactDepartmentIndexes = new ContactDepartmentIndexRepository(this);
            ContactHomeAddressIndexes = new ContactHomeAddressIndexRepository(this);
            ContactPhoneIndexes = new ContactPhoneIndexRepository(this);
            ContactHomePhoneIndexes = new ContactHomePhoneIndexRepository(this);
            ContactInstantMessengerIndexes = new ContactInstantMessengerIndexRepository(this);
            ContactJobTitleIndexes = new ContactJobTitleIndexRepository(this);
            ContactCityIndexes = new ContactCityIndexRepository(this);
            ContactMailingAddressIndexes = new ContactMailingAddressIndexRepository(this);
            ContactPostalCodeIndexes = new ContactPostalCodeIndexRepository(this);
            ContactMobilePhoneIndexes = new ContactMobilePhoneIndexRepository(this);
            ContactOtherAddressIndexes = new ContactOtherAddressIndexRepository(this);
            ContactPrimaryPhoneIndexes = new ContactPrimaryPhoneIndexRepository(this);
            ContactStateOrProvinceIndexes = new ContactStateOrProvinceIndexRepository(this);
            ContactPersonalTitleIndexes = new ContactPersonalTitleIndexRepository(this);
            ContactNickNameIndexes = new ContactNickNameIndexRepository(this);
            ContactWebPageIndexes = new ContactWebPageIndexRepository(this);
            ContactBusinessPhoneIndexes = new ContactBusinessPhoneIndexRepository(this);
            ContactBusinessAddressIndexes = new ContactBusinessAddressIndexRepository(this);
            GroupNameIndexes = new GroupNameIndexRepository(this);
            
            // These fields are assigned after the repositories are built, so a repository
            // constructor that reached back into this context would not yet see them.
            this.account = account;
            this.logger = logger;
        }

        public IIndexEntityRepository<ContactFirstNameIndex> ContactFirstNameIndexes { get; }
        public IIndexEntityRepository<ContactLastNameIndex> ContactLastNameIndexes { get; }
        public IIndexEntityRepository<ContactFullNameIndex> ContactFullNameIndexes { get; }
        public IIndexEntityRepository<ContactEmailIndex> ContactEmailIndexes { get; }
        public IIndexEntityRepository<ContactCompanyIndex> ContactCompanyIndexes { get; }
        public IIndexEntityRepository<ContactDepartmentIndex> ContactDepartmentIndexes { get; }
        public IIndexEntityRepository<ContactHomeAddressIndex> ContactHomeAddressIndexes { get; }
        public IIndexEntityRepository<ContactPhoneIndex> ContactPhoneIndexes { get; }
        public IIndexEntityRepository<ContactHomePhoneIndex> ContactHomePhoneIndexes { get; }
        public IIndexEntityRepository<ContactInstantMessengerIndex> ContactInstantMessengerIndexes { get; }
        public IIndexEntityRepository<ContactJobTitleIndex> ContactJobTitleIndexes { get; }
        public IIndexEntityRepository<ContactCityIndex> ContactCityIndexes { get; }
        public IIndexEntityRepository<ContactMailingAddressIndex> ContactMailingAddressIndexes { get; }
        public IIndexEntityRepository<ContactPostalCodeIndex> ContactPostalCodeIndexes { get; }
        public IIndexEntityRepository<ContactMobilePhoneIndex> ContactMobilePhoneIndexes { get; }
        public IIndexEntityRepository<ContactOtherAddressIndex> ContactOtherAddressIndexes { get; }
        public IIndexEntityRepository<ContactPrimaryPhoneIndex> ContactPrimaryPhoneIndexes { get; }
        public IIndexEntityRepository<ContactStateOrProvinceIndex> ContactStateOrProvinceIndexes { get; }
        public IIndexEntityRepository<ContactPersonalTitleIndex> ContactPersonalTitleIndexes { get; }
        public IIndexEntityRepository<ContactNickNameIndex> ContactNickNameIndexes { get; }
        public IIndexEntityRepository<ContactWebPageIndex> ContactWebPageIndexes { get; }
        public IIndexEntityRepository<ContactBusinessPhoneIndex> ContactBusinessPhoneIndexes { get; }
        public IIndexEntityRepository<ContactBusinessAddressIndex> ContactBusinessAddressIndexes { get; }
        public IIndexEntityRepository<GroupNameIndex> GroupNameIndexes { get; }

        /// <summary>
        /// The full-name index alone decides which contacts count as indexed: a contact with rows
        /// in other field indexes but none in this one is not returned. ToList copies the ids into
        /// a new list, so later index changes do not alter it.
        /// </summary>
        public IReadOnlyList<ulong> GetContactIndexedIds() =>
            ContactFullNameIndexes.GetAllIds().Select(x => x).ToList();

        /// <summary>
        /// Group ids come only from the group-name index, the single index kept for groups.
        /// </summary>
        public IReadOnlyList<ulong> GetGroupIndexedIds() => GroupNameIndexes.GetAllIds().Select(x => x).ToList();

        /// <summary>
        /// Each field repository is cleared separately with a one-element id array. The group-name
        /// index is left untouched, so group entries sharing this id are not affected.
        /// </summary>
        public void DeleteContactContent(ulong contactId)
        {
            ContactFirstNameIndexes.Delete([contactId]);
            ContactLastNameIndexes.Delete([contactId]);
            ContactFullNameIndexes.Delete([contactId]);
            ContactEmailIndexes.Delete([contactId]);
            ContactCompanyIndexes.Delete([contactId]);
            ContactDepartmentIndexes.Delete([contactId]);
            ContactHomeAddressIndexes.Delete([contactId]);
            ContactPhoneIndexes.Delete([contactId]);
            ContactHomePhoneIndexes.Delete([contactId]);
            ContactInstantMessengerIndexes.Delete([contactId]);
            ContactJobTitleIndexes.Delete([contactId]);
            ContactCityIndexes.Delete([contactId]);
            ContactMailingAddressIndexes.Delete([contactId]);
            ContactPostalCodeIndexes.Delete([contactId]);
            ContactMobilePhoneIndexes.Delete([contactId]);
            ContactOtherAddressIndexes.Delete([contactId]);
            ContactPrimaryPhoneIndexes.Delete([contactId]);
            ContactStateOrProvinceIndexes.Delete([contactId]);
            ContactPersonalTitleIndexes.Delete([contactId]);
            ContactNickNameIndexes.Delete([contactId]);
            ContactWebPageIndexes.Delete([contactId]);
            ContactBusinessPhoneIndexes.Delete([contactId]);
            ContactBusinessAddressIndexes.Delete([contactId]);
        }

        /// <summary>
        /// This is the group counterpart of DeleteContactContent. Only one repository needs
        /// clearing because groups have just the name index.
        /// </summary>
        public void DeleteGroupContent(ulong groupId)
        {
            GroupNameIndexes.Delete([groupId]);
        }

        /// <summary>
        /// The caller supplies the SQL and decides how each raw id becomes a ListItemId; the work
        /// runs inside the base class's Read callback, and its result is returned.
        /// </summary>
        public HashSet<ListItemId> ExecuteGetIdsCommand(string sqlCommand,
            Func<Account, ulong, ListItemId> accountItemFactory) => Read(executionContext =>
        {
            HashSet<ListItemId> ids = [];
            // The using declarations dispose the reader before the command, since they are
            // released in reverse order when the callback returns.
            using var command = CreateCommand(executionContext, sqlCommand);
            using var reader = executionContext.ExecuteReader(command);
            while (reader.Read())
            {
                // Only column 0 is read, as a signed 64-bit value cast to ulong. In the default
                // unchecked context a stored -1 becomes 18446744073709551615 instead of failing.
                var id = (ulong)reader.GetInt64(0);
                var listItemId = accountItemFactory(account, id);
                // The HashSet keeps one entry when several rows produce ListItemIds that are equal
                // under ListItemId's equality, so duplicate rows do not repeat.
                ids.Add(listItemId);
            }
            // An empty result set yields an empty set, not null.
            return ids;
        });
    }
}
