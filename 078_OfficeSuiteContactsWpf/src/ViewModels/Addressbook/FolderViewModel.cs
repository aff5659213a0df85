using System;
using CommonServiceLocator;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Addressbook
{
    public class FolderViewModel
    {
        #region Public properties

        /// <summary>
        /// Folder identifier.
        /// </summary>
        public ulong FolderId { get; }

        /// <summary>
        /// Get the account.
        /// </summary>
        public Account Account { get; }

        /// <summary>
        /// Get the display name.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Folders is read-only if false. 
        /// </summary>
        public bool CanManipulate { get; }

        /// <summary>
        /// Get a FolderViewModel instance used for 'All' folder in Phone contacts lists.
        /// </summary>
        public static FolderViewModel AllContacts
        {
            // The same instance is returned on every call, so callers can compare by reference to
            // detect the "All" entry.
            get { return AllContactsLazy.Value; }
        }

        /// <summary>
        /// Shared "All groups" entry, read-only and with no account, created once on first use.
        /// </summary>
        public static FolderViewModel AllGroups
        {
            get { return AllGroupsLazy.Value; }
        }

        #endregion Public properties

        #region Public constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="folderId">The folder id.</param>
        /// <param name="account">The source account.</param>
        /// <param name="folderName">The folder's name.</param>
        /// <param name="parentName">The account's name.</param>
        /// <param name="canManipulate">Can add/edit/delete contacts</param>
        public FolderViewModel(ulong folderId, Account account, string folderName, string parentName, bool canManipulate)
        {
            FolderId = folderId;
            Account = account;
            // A null folder name falls back to "Address Book". Example: folder "Work" under
            // account "Home" shows as "Work - Home". A null parentName is concatenated as empty,
            // leaving a trailing " - ".
            DisplayName = (folderName ?? "Address Book") + " - " + parentName;
            CanManipulate = canManipulate;
        }

        #endregion Public constructors

        #region Private constructors

        /// <summary>
        /// Used only for the shared "All" entries. FolderId stays 0, Account stays null and
        /// CanManipulate stays false, so these entries are always read-only.
        /// </summary>
        private FolderViewModel(string displayName)
        {
            DisplayName = displayName;
        }

        #endregion Private constructors

        #region Private fields

        /// <summary>
        /// Built on first access, not at type load, so the service locator gets a chance to be
        /// configured before the localized name is read. If no location provider is set yet, the
        /// display name stays null for the life of the process.
        /// </summary>
        private static readonly Lazy<FolderViewModel> AllContactsLazy = new(() =>
        {
            return new FolderViewModel(
                ServiceLocator.IsLocationProviderSet
                    ? OfficeStrings.OSM_Contacts_AllContactsFolder
                    : null);
        });

        /// <summary>
        /// Follows the same lazy rule as AllContactsLazy: null name if read before a location
        /// provider is set.
        /// </summary>
        private static readonly Lazy<FolderViewModel> AllGroupsLazy = new(() =>
        {
            return new FolderViewModel(ServiceLocator.IsLocationProviderSet
                ? OfficeStrings.OSM_Contacts_AllGroupsFolder
                : null);
        });

        #endregion Private fields
    }

    /// <summary>
    /// Adds per-folder limits on e-mail addresses, postal addresses and phone numbers. The values
    /// are stored as given, without range checks.
    /// </summary>
    public class FolderViewModelExtended : FolderViewModel
    {
        #region Public properties

        public int MaxEmailsCount { get; }

        public int MaxAddressesCount { get; }

        public int MaxPhonesCount { get; }

        #endregion Public properties

        #region Public constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="folderId">The folder id.</param>
        /// <param name="account">The source account.</param>
        /// <param name="folderName">The folder's name.</param>
        /// <param name="parentName">The account's name.</param>
        /// <param name="canManipulate">Can add/edit/delete contacts</param>
        /// <param name="maxEmails">Maximum number of e-mail addresses.</param>
        /// <param name="maxAddresses">Maximum number of postal addresses.</param>
        /// <param name="maxPhones">Maximum number of phone numbers.</param>
        public FolderViewModelExtended(ulong folderId, Account account, string folderName, string parentName, bool canManipulate, int maxEmails, int maxAddresses, int maxPhones)
            : base(folderId, account, folderName, parentName, canManipulate)
        {
            MaxEmailsCount = maxEmails;
            MaxAddressesCount = maxAddresses;
            MaxPhonesCount = maxPhones;
        }

        #endregion Public constructors
    }
}
