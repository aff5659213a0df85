/*
 * Backs the details pane for one contact group. The constructor copies the group's id, name and
 * notes, builds a sorted collection of member view models through the supplied factory, and finds
 * the group's folder for the account. Commands open the group editor, open a member's contact,
 * remove a member or delete the group; the async ones are started without awaiting and handed to
 * Forget with the logger. Removing a member updates the collection and the selection first, then
 * reloads the group from storage and saves it back. Opening a member whose contact is gone asks
 * the user whether to recreate the contact, drop the member or do nothing.
 */
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.ServiceInterfaces;
using OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;
using OfficeSuite.Contacts.Wpf.ViewModels.Groups;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Actions;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using InternationalStrings = QuareFen.Localization.Resources.InternationalStrings;

namespace OfficeSuite.Contacts.Wpf.ViewModels.MainLayout {
	/// <summary>
	/// Contact group details UI state encapsulation (used by the details view, available on the ContactsMainWindow).
	/// </summary>
	public class GroupDetailsViewModel : BindableBase, IGroupViewModel, IItemDetailsViewModel {
		#region Fields
		private readonly ILogger logger;
		private readonly IAggregateContactsService contactsService;
		private readonly IContactWindowService contactWindowService;
		private readonly IGroupWindowService groupWindowService;
		private readonly IContactsApplication contactsApplication;
		private FolderViewModel folder;
		private string name;
		private IGroupContactViewModel? selectedContact;
		/// <summary>
		/// Raised when a member's contact can't be found; the returned choice decides whether the
		/// contact is recreated, the member removed, or nothing happens.
		/// </summary>
		public InteractionRequest<Notification, MissingContactDialogResult> ConfirmMissingContactsInteraction { get; } = new InteractionRequest<Notification, MissingContactDialogResult>();

		/// <summary>
		/// Yes/no confirmation asked before the whole group is deleted; only Yes deletes.
		/// </summary>
		public InteractionRequest<Notification, MessageBoxResult> ConfirmationInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();
		#endregion

		/// <summary>
		/// Contact group control UI state encapsulation constructor.
		/// </summary>
		public GroupDetailsViewModel(IContactsAccount contactsAccount, Group group, ILogger logger, IAggregateContactsService contactsService, IContactWindowService contactWindowService, IGroupWindowService groupWindowService,
			Func<GroupContact, IGroupContactViewModel> groupContactViewModelFactory, IContactsApplication contactsApplication) {
			this.logger = logger;
			this.contactsService = contactsService;
			this.contactWindowService = contactWindowService;
			this.groupWindowService = groupWindowService;
			this.contactsApplication = contactsApplication;

			Id = group.Id;
			Name = group.Name;
			Notes = group.Notes;
			// Members are sorted with the default comparer of the view model type; the
			// GroupContactViewModel implementation sorts by name, then by email, both ignoring
			// case.
			Contacts = new(group.GroupContacts.Select(gc => groupContactViewModelFactory(gc)).OrderBy(c => c));
			// Single throws unless exactly one folder matches both the group's FolderId and this
			// account, so a group whose folder is not listed can't be shown.
			Folder = contactsService.GetAllFolders()
				.Single(f => f.FolderId == group.FolderId && f.Account == contactsAccount.Account);

			RemoveContactCommand = new DelegateCommand<IGroupContactViewModel?>(RemoveContact);
			// The can-execute check depends on SelectedContact, so the SelectedContact setter
			// re-raises it.
			OpenContactCommand = new DelegateCommand<IGroupContactViewModel?>(OpenContact, OpenContactCanExecute);
			OpenGroupWindowCommand = new DelegateCommand(OpenGroupWindow);
			DeleteCommand = new DelegateCommand(Delete);
		}

		/// <summary>
		/// Group ID.
		/// </summary>
		public ulong Id { get; }

		/// <summary>
		/// Group folder that holds this group.
		/// </summary>
		public FolderViewModel Folder {
			get => folder;
			set => SetProperty(ref folder, value);
		}

		/// <summary>
		/// Group name.
		/// </summary>
		public string Name {
			get => name;
			set => SetProperty(ref name, value);
		}

		/// <summary>
		/// Group notes.
		/// </summary>
		public string? Notes { get; }

		/// <summary>
		/// Collection of group contacts.
		/// </summary>
		public ObservableCollection<IGroupContactViewModel> Contacts { get; }

		/// <summary>
		/// Selected contact from group contacts collection.
		/// </summary>
		public IGroupContactViewModel? SelectedContact {
			get => selectedContact;
			set {
				if (SetProperty(ref selectedContact, value)) {
					// The null-conditional keeps the setter usable even if it runs before the
					// command is assigned.
					OpenContactCommand?.RaiseCanExecuteChanged();
				}
			}
		}

		#region Commands

		/// <summary>
		/// Open group window command.
		/// </summary>
		public ICommand OpenGroupWindowCommand { get; }

		/// <summary>
		/// Opens the group window.
		/// </summary>
		private void OpenGroupWindow() {
			try {
				// Failures opening the editor are logged and swallowed, so the command never
				// throws into the UI.
				groupWindowService.ShowEditorWindow(Id, Folder.Account);
			} catch (Exception ex) {
				logger.LogError(ex);
			}
		}

		/// <summary>
		/// Gets the group database entity and updates it, based on the current VM.
		/// </summary>
		private async Task SaveGroupAsync() {
			var account = this.Folder.Account;

			// Update group
			var group = await Task.Run(() => contactsService.GetGroup(Id, account));
			if (group is not null) {
				// CopyTo is applied to the fresh entity before it is written back, so the saved
				// membership follows the current Contacts collection.
				this.CopyTo(group);
				await Task.Run(() => contactsService.SaveGroup(ref group, account));				
			}
		}

		/// <summary>
		/// Remove contact command.
		/// </summary>
		public DelegateCommand<IGroupContactViewModel?> RemoveContactCommand { get; }

		/// <summary>
		/// Open contact command.
		/// </summary>
		public DelegateCommand<IGroupContactViewModel?> OpenContactCommand { get; }

		/// <summary>
		/// Delete command.
		/// </summary>
		public DelegateCommand DeleteCommand { get; }

		private void RemoveContact(IGroupContactViewModel? contact) {
			RemoveContactAsync(contact).Forget(logger);
		}

		private async Task RemoveContactAsync(IGroupContactViewModel? contact) {
			// Whether the item was selected must be captured before removal, because removal
			// changes what the comparison would see.
			bool isSelected = contact == SelectedContact;
			// The contact must be in Contacts: IndexOf gives -1 otherwise and RemoveAt(-1) throws.
			var index = Contacts.IndexOf(contact!);
			Contacts.RemoveAt(index);

			if (isSelected) {
				// Selection moves to the item that took the removed slot, or to the new last item.
				// Example: with three members, removing the selected one at index 2 leaves Count
				// 2, so the index drops to 1 and the last member is selected. Removing the only
				// member gives index -1 and no new selection.
				if (index >= Contacts.Count) {
					index--;
				}

				if (index >= 0) {
					SelectedContact = Contacts[index];
				}
			}

			// Persist changes in storage
			await SaveGroupAsync();
		}

		private void OpenContact(IGroupContactViewModel? contact) {
			OpenContactAsync(contact).Forget(logger);
		}

		private async Task OpenContactAsync(IGroupContactViewModel? contact) {
			// Works on SelectedContact; the command parameter is not read.
			var selectedContact = SelectedContact;
			// With no account id or contact id, the member has no linked record and is treated as
			// missing.
			if (selectedContact.ContactAccountId is not null && selectedContact.ContactId is not null) {
				var account = contactsApplication.GetAccount<IContactsAccount>(selectedContact.ContactAccountId.Value).Account;

				if (!contactsService.ContactExists(selectedContact.ContactId.Value, account)) {
					// Contact missing
					await ShowMissingContactMessageBox(selectedContact);
				} else {
					// Open contact window
					contactWindowService.ShowEditorWindow(selectedContact.ContactId.Value, account);
				}
			} else {
				// Contact missing
				await ShowMissingContactMessageBox(selectedContact);
			}
		}

		private bool OpenContactCanExecute(IGroupContactViewModel? contact) {
			bool canExecute = false;

			// False with no selection, no account id, or when the account lookup returns null.
			if (SelectedContact?.ContactAccountId is not null) {
				var contactsAccount = contactsApplication.GetAccount<IContactsAccount>(SelectedContact.ContactAccountId.Value);

				if (contactsAccount is not null) {
					var contactFolder = contactsAccount.Folders.GetFolder(SelectedContact.FolderId);
					// A folder that GetFolder can't find counts as allowed; a found folder decides
					// through CanManipulate.
					canExecute = contactFolder?.CanManipulate() ?? true;
				}
			}

			return canExecute;
		}

		private async Task ShowMissingContactMessageBox(IGroupContactViewModel groupContact) {
			var notification = new Notification(InternationalStrings.OSM_DialogCaption, OfficeStrings.OSM_Contacts_MissingContact_MessageBox_Message);

			var dialogResult = await ConfirmMissingContactsInteraction.RaiseAsync(notification);

			if (dialogResult == MissingContactDialogResult.AddToAddressbook) {
				// Create missing contact
				var contact = CreateContactForInsert(groupContact);
				// The recreated contact goes into the group's own folder and account, not the
				// member's original account.
				var account = Folder.Account;
				contactsService.SaveContact(contact, account);

				// Update group contacts with created contact
				groupContact.ContactId = contact.Id;
				groupContact.ContactAccountId = account.Id;

				#region Update group contact in storage too
				// A member with Id 0 has no stored row to match, so only the in-memory view model
				// is relinked.
				if (groupContact.Id is not 0) {
					var group = contactsService.GetGroup(Id, account);
					if (group is not null) {
						// The stored member is reloaded and every linked field is overwritten from
						// the view model, so storage matches the relinked member.
						var groupContactEntity = group.GroupContacts.FirstOrDefault(x => x.Id == groupContact.Id);
						if (groupContactEntity is not null) {
							groupContactEntity.ContactAccountId = groupContact.ContactAccountId;
							groupContactEntity.ContactEmail = groupContact.Email;
							groupContactEntity.ContactId = groupContact.ContactId;
							groupContactEntity.ContactDisplayName = groupContact.Name;
							groupContactEntity.ContactOrganization = groupContact.Organization;
							groupContactEntity.ContactTitle = groupContact.JobTitle;
							contactsService.UpdateGroupContact(groupContactEntity, account);
						}
					}
				}
				#endregion

				// Show create contact window
				contactWindowService.ShowEditorWindow(contact.Id, account);
			} else if (dialogResult == MissingContactDialogResult.RemoveContact) {
				// Delete missing contact
				await RemoveContactAsync(groupContact);
			} else {
				// No action
			}
		}

		private Contact CreateContactForInsert(IGroupContactViewModel groupContact) {
			// The new contact takes the member's display name and email; the name is then split
			// into parts for the structured name fields.
			var contact = new Contact {
				DisplayName = groupContact.Name,
				FolderId = Folder.FolderId
			};

			contact.Emails.Add(new ContactEmail {
				Email = groupContact.Email
			});


			var name = new Core.NameParser().Parse(contact.DisplayName);
			// Parts the parser can't fill become empty strings, so none of the name fields is left
			// null.
			contact.Prefix = name.Salutation ?? string.Empty;
			contact.FirstName = name.FirstName ?? string.Empty;
			contact.MiddleName = name.MiddleInitials ?? string.Empty;
			contact.LastName = name.LastName ?? string.Empty;
			contact.Suffix = name.Suffix ?? string.Empty;

			return contact;
		}

		private void Delete() {
			DeleteAsync().Forget(logger);
		}

		private async Task DeleteAsync() {
			var notification = new Notification(InternationalStrings.OSM_DialogCaption, OfficeStrings.OSM_Contacts_DeleteGroupMessage);
			// Any answer other than Yes, including closing the dialog, leaves the group untouched.
			MessageBoxResult result = await ConfirmationInteraction.RaiseAsync(notification);

			if (result == MessageBoxResult.Yes) {
				contactsService.DeleteGroup(Id, Folder.Account);
			}
		}
		#endregion
	}
}
