/*
 * Wraps a contacts folder as a tree node, copying its name, id, local flag, privileges and
 * read-only state at construction. The editing, deleting and contact-creation flags are derived
 * from those values, and SetUserPrivilages raises change notifications so bound controls re-read
 * them. Child folders are built through the injected factory. Delete removes the folder locally
 * before starting a client-to-server sync.
 */
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using System;

namespace OfficeSuite.Contacts.Wpf.Controls.TreeView
{
	public class ContactsFolderViewModel : ContactsAccountItemViewModel
	{
		private readonly Func<IContactsAccount, Folder, bool, ContactsFolderViewModel> contactsFolderViewModelFactory;
		private UserPrivileges userPrivileges;
		private ulong? folderId;
		private bool isReadOnly;

		public ContactsFolderViewModel(ILogger logger,
			IObserver<TreeEventArgs> treeObserver,
			IContactsApplication application,
			Func<IContactsAccount, Folder, bool, ContactsFolderViewModel> contactsFolderViewModelFactory,
			IContactsAccount contactsAccount,
			bool isObserverEnabled,
			Folder folder) : base(logger,
							 application,
							 contactsAccount,
							 treeObserver,
							 isObserverEnabled,
							 folder)
		{
			this.contactsFolderViewModelFactory = contactsFolderViewModelFactory;

			// A folder with no name is shown as Address Book.
			Name = folder.Name ?? "Address Book";
			folderId = folder.Id;
			IsLocal = folder.Local;
			userPrivileges = folder.UserPrivileges;
			// Assigned through the property so that CanCreateContacts is notified as well.
			IsReadOnly = folder.IsReadOnly;
		}

		public void SetUserPrivilages(UserPrivileges userPrivileges)
        {
			this.userPrivileges = userPrivileges;

			RaisePropertyChanged(nameof(IsEditable));
			RaisePropertyChanged(nameof(IsReadOnly));
			RaisePropertyChanged(nameof(IsDeletable));
			RaisePropertyChanged(nameof(IsEditable));
			RaisePropertyChanged(nameof(IsEditable));
		}

        /// <summary>
        /// Editable only when the folder is non-local, its privileges include Write, and it is not
        /// read-only. For example, a shared folder with Write but IsReadOnly true is not editable.
        /// </summary>
        public override bool IsEditable => !IsLocal && userPrivileges.HasFlag(UserPrivileges.Write) && !IsReadOnly;

		public bool IsReadOnly
		{
			get => isReadOnly;

			set
			{
				SetProperty(ref isReadOnly, value);
				RaisePropertyChanged(nameof(CanCreateContacts));
			}
		}

		/// <summary>
		/// Deleting also needs the Unshare privilege and an account that allows folder
		/// manipulation.
		/// </summary>
		public override bool IsDeletable => 
			!IsLocal 
			&& userPrivileges.HasFlag(UserPrivileges.Unshare)
			&& ContactsAccount.CanManipulateFolders && !IsReadOnly;

		public override bool IsLocal { get; protected set; }
		public bool CanCreateContacts => !IsReadOnly;

		public CreateContactNotification NewContactNotification => new CreateContactNotification { Account = Account.Account, FolderId = folderId };

		public CreateGroupNotification NewGroupNotification => new CreateGroupNotification { Account = Account.Account, FolderId = folderId };

		protected override AccountItemViewModel CreateChild(ILogger logger, IApplication application, IAccount account, IFolder folder)
		{
			// Children reuse this node's observer setting and take their checked state from the
			// folder.
			var viewModel = contactsFolderViewModelFactory(ContactsAccount, folder as Folder, IsTreeObserverEnabled);
			viewModel.IsChecked = folder.IsChecked;
			return viewModel;
		}

		public void Delete()
		{
			ContactsAccount.Folders.DeleteFolder(Id);
			// The sync task is not awaited; it is handed to Forget with the logger.
			ContactsAccount.Commands.ExecuteSyncFolderClientToServerAsync(Id, ExecutionPriority.Foreground).Forget(Logger);
		}
	}
}
