/*
 * Wraps a contact group as an address book entry. Its constructor passes null and true to the base
 * constructor, and CanReceiveEmail always returns true for groups.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Addressbook
{
    public class GroupEntryViewModel : AddressbookEntryViewModel
    {
        public GroupEntryViewModel(Account account, ulong folderId, ulong id, string displayName)
            : base(account, folderId, id, null, displayName, true)
        {
        }

        #region Internal properties

        internal override bool CanReceiveEmail
        {
            get { return true; }
        }

        #endregion Internal properties
    }
}
