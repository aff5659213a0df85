/*
 * Defines a second data context that holds search indexes, one IIndexEntityRepository per indexed
 * property: names, emails, company and department, addresses and phones split by kind, messengers,
 * titles, web pages and group names. Beside these repositories it reports which contact and group
 * ids are already indexed, removes the index content for one id, and runs raw SQL that yields item
 * ids.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Contacts.Storage.Persistence
{
    public interface IContactsAccountIndexDbContext : IDataContext
    {
        /// <summary>
        /// All 24 index repositories share one generic interface and differ only in entity type; 23
        /// cover contacts and one, GroupNameIndexes, covers groups.
        /// </summary>
        IIndexEntityRepository<ContactFirstNameIndex> ContactFirstNameIndexes { get; }
        IIndexEntityRepository<ContactLastNameIndex> ContactLastNameIndexes { get; }
        IIndexEntityRepository<ContactFullNameIndex> ContactFullNameIndexes { get; }
        IIndexEntityRepository<ContactEmailIndex> ContactEmailIndexes { get; }
        IIndexEntityRepository<ContactCompanyIndex> ContactCompanyIndexes { get; }
        IIndexEntityRepository<ContactDepartmentIndex> ContactDepartmentIndexes { get; }
        IIndexEntityRepository<ContactHomeAddressIndex> ContactHomeAddressIndexes { get; }
        IIndexEntityRepository<ContactPhoneIndex> ContactPhoneIndexes { get; }
        IIndexEntityRepository<ContactHomePhoneIndex> ContactHomePhoneIndexes { get; }
        IIndexEntityRepository<ContactInstantMessengerIndex> ContactInstantMessengerIndexes { get; }
        IIndexEntityRepository<ContactJobTitleIndex> ContactJobTitleIndexes { get; }
        IIndexEntityRepository<ContactCityIndex> ContactCityIndexes { get; }
        IIndexEntityRepository<ContactMailingAddressIndex> ContactMailingAddressIndexes { get; }
        IIndexEntityRepository<ContactPostalCodeIndex> ContactPostalCodeIndexes { get; }
        IIndexEntityRepository<ContactMobilePhoneIndex> ContactMobilePhoneIndexes { get; }
        IIndexEntityRepository<ContactOtherAddressIndex> ContactOtherAddressIndexes { get; }
        IIndexEntityRepository<ContactPrimaryPhoneIndex> ContactPrimaryPhoneIndexes { get; }
        IIndexEntityRepository<ContactStateOrProvinceIndex> ContactStateOrProvinceIndexes { get; }
        IIndexEntityRepository<ContactPersonalTitleIndex> ContactPersonalTitleIndexes { get; }
        IIndexEntityRepository<ContactNickNameIndex> ContactNickNameIndexes { get; }
        IIndexEntityRepository<ContactWebPageIndex> ContactWebPageIndexes { get; }
        IIndexEntityRepository<ContactBusinessPhoneIndex> ContactBusinessPhoneIndexes { get; }
        IIndexEntityRepository<ContactBusinessAddressIndex> ContactBusinessAddressIndexes { get; }
        IIndexEntityRepository<GroupNameIndex> GroupNameIndexes { get; }

        /// <summary>
        /// Return the ids already present in the contact and group indexes, as read-only lists.
        /// </summary>
        IReadOnlyList<ulong> GetContactIndexedIds();
        IReadOnlyList<ulong> GetGroupIndexedIds();
        /// <summary>
        /// Remove the index content stored for one contact or one group, identified by the ulong
        /// argument.
        /// </summary>
        void DeleteContactContent(ulong eventId);
        void DeleteGroupContent(ulong eventId);
        /// <summary>
        /// Runs the given SQL, turns each resulting ulong id together with an Account into a
        /// ListItemId through accountItemFactory, and collects the results in a HashSet.
        /// </summary>
        HashSet<ListItemId> ExecuteGetIdsCommand(string sqlCommand, Func<OfficeSuite.Organizer.Common.Data.Account, ulong, ListItemId> accountItemFactory);
    }
}
