/*
 * Plain account-linked item holding an id, account, display name and folder id, with no
 * partial-read or change tracking.
 */
namespace OfficeSuite.Contacts.Storage.Entities
{
    using OfficeSuite.Organizer.Data;
    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Common.Interfaces;

    public class ContactAccountItem : IDataItem, IHasUid, IHasAccount
    {
        public ulong Id { get; set; }

        public Account Account { get; set; }

        public string DisplayName { get; set; }

        public ulong FolderId { get; set; }
    }
}
