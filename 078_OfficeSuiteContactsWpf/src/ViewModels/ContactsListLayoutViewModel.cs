/*
 * Drives the contacts list by hosting either a folder-based list or a search-results list view
 * model and exposing its virtual items, sorted by the current SortType and SortDirection. Load
 * picks the list: a null argument builds the folder list, and anything else is dispatched at
 * runtime to a LoadInternal overload matching its type. Assigning ListViewModel disposes and
 * unhooks the previous list, then CreateView asks the new one for an item source and applies an
 * initial selection. Selection changes are marshalled through the dispatcher to refresh command
 * states, ListItemViewContext and SelectionType. The message, meeting and delete commands act on
 * the selection grouped by account, and a right-clicked unselected row replaces that selection.
 */
#nullable enable
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.Controls.Alphabet;
using OfficeSuite.Contacts.Wpf.Controls.TreeView;
using OfficeSuite.Contacts.Wpf.Core;
using OfficeSuite.Contacts.Wpf.Enums;
using OfficeSuite.Contacts.Wpf.ServiceInterfaces;
using OfficeSuite.Contacts.Wpf.ViewModels.ContactsListViewModels;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.ScheduleView.ViewModels;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ILogger = OfficeSuite.Framework.ILogger;
using IDispatcher = OfficeSuite.Organizer.Common.Interfaces.IDispatcher;

namespace OfficeSuite.Contacts.Wpf.ViewModels
{
	/// <summary>
	/// Serves as its own sort provider and virtual item provider by forwarding the base SortType,
	/// SortDirection and Items through explicit interface members at the end of the class.
	/// </summary>
	public class ContactsListLayoutViewModel : LayoutViewModelBase2, ISortTypeProvider, ISortDirectionProvider, IVirtualItemsProvider
	{
		private readonly IContactsApplication application;
		/// <summary>
		/// Builds the search-results list for a search folder with the sort in effect when
		/// LoadInternal(SearchFolder) runs or its refreshAction is invoked.
		/// </summary>
		private readonly Func<SearchFolder, SortDirection, SortType, ContactsSearchResultsViewModel> contactsSearchViewModelFactory;
		private readonly Func<SortDirection, SortType, FoldersContactsListViewModel> folderContactsViewModelFactory;
		private readonly IInputOutputService inputOutputService;
		private readonly IOrganizerComposeWindowService organizerComposeWindowService;
		private readonly IAggregateContactsService contactsService;

		private ListItemViewContext? listItemViewContext;
		/// <summary>
		/// Changed only by AddFolders and RemoveFolders, and only for tuples whose third element is
		/// false.
		/// </summary>
		private int foldersCount;
		private ContactsAccountItemViewModel? lastSelectedFolder;
		private AlphabetLanguage? alphabetLanguage;

		private ContactsListSelectionType selectionType;
		private VirtualItemSelection selection;
		private ContactsListViewModelBase listViewModel;
		private AppointmentSelectionViewModel? appointmentSelectionViewModel;

		public InteractionRequest<CreateEventNotification> CreateMeeting { get; } = new InteractionRequest<CreateEventNotification>();

		public InteractionRequest<Notification, MessageBoxResult> ConfirmDeleteContactInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();

		public ContactsListLayoutViewModel(
			IContactsApplication application,
			IDispatcher dispatcher,
			ILogger logger,
			ITimeChangedService timeChangedService,
			Func<SearchFolder, SortDirection, SortType, ContactsSearchResultsViewModel> contactsSearchViewModelFactory,
			Func<SortDirection, SortType, FoldersContactsListViewModel> folderContactsViewModelFactory,
			IInputOutputService inputOutputService,
			IOrganizerComposeWindowService organizerComposeWindowService,
			IAggregateContactsService contactsService) : base(dispatcher, logger, timeChangedService)
		{
			this.contactsSearchViewModelFactory = contactsSearchViewModelFactory;
			this.folderContactsViewModelFactory = folderContactsViewModelFactory;
			this.application = application;
			this.inputOutputService = inputOutputService;
			this.organizerComposeWindowService = organizerComposeWindowService;
			this.contactsService = contactsService;

			InstantiateCommands();

			// Selection must exist and be subscribed before Load(null), because CreateView passes
			// it to InitializeCommands and SetInitialSelection selects through the item source.
			Selection = new VirtualItemSelection();
			Selection.SelectionChanged += SelectionInfo_SelectionChanged;

			// Message and meeting share one predicate, so both are enabled as soon as one selected
			// contact has an email or one group is selected.
			NewMessageCommand = new DelegateCommand<VirtualItem>(NewMessage, AnySelectedEntryCanReceiveEmail);
			NewMeetingCommand = new DelegateCommand<VirtualItem>(NewMeeting, AnySelectedEntryCanReceiveEmail);
			DeleteCommand = new DelegateCommand<VirtualItem>(DeleteEntries, CanDeleteEntries);

			ChangeAlphabetLanguageCommand = new DelegateCommand<AlphabetLanguage?>(ChangeAlphabetLanguage);

			// These defaults are set before Load(null), so the first folder list and its item
			// source are built sorted by contact name, ascending.
			SortType = SortType.ContactName;
			SortDirection = SortDirection.Ascending;

			Load(null);
		}

		public DelegateCommand<VirtualItem> NewMessageCommand { get; }

		public DelegateCommand<VirtualItem> NewMeetingCommand { get; }

		public DelegateCommand<VirtualItem> DeleteCommand { get; }

		public DelegateCommand<AlphabetLanguage?> ChangeAlphabetLanguageCommand { get; }

		public ListItemViewContext? ListItemViewContext
		{
			get => listItemViewContext;
			set => SetProperty(ref listItemViewContext, value);
		}

		public int FoldersCount
		{
			get => foldersCount;
			set => SetProperty(ref foldersCount, value);
		}

		/// <summary>
		/// Derived from the runtime type of ListViewModel; any list other than search results
		/// counts as Folder, and the ListViewModel setter raises the change for this property.
		/// </summary>
		public ContactsListMode Mode
		{
			get
			{
				if (ListViewModel is ContactsSearchResultsViewModel)
				{
					return ContactsListMode.Search;
				}
				else
				{
					return ContactsListMode.Folder;
				}
			}
		}

		public ContactsAccountItemViewModel? LastSelectedFolder
		{
			get => lastSelectedFolder;

			set => SetProperty(ref lastSelectedFolder, value);
		}

		public AlphabetLanguage? AlphabetLanguage
		{
			get => alphabetLanguage;
			set => SetProperty(ref alphabetLanguage, value);
		}

		private void ChangeAlphabetLanguage(AlphabetLanguage? alphabet)
		{
			AlphabetLanguage = alphabet;
		}

		/// <summary>
		/// Collects the folder id of each contact or group row and ignores other row types;
		/// duplicates are kept, so CanDeleteEntries applies Distinct before checking.
		/// </summary>
		IReadOnlyList<ulong> GetFolderIds(IEnumerable<VirtualItem> virtualItems)
		{
			var result = new List<ulong>();
			foreach (var item in virtualItems)
			{
				if (item.Data is ContactLightViewModel contactLightViewModel)
				{
					result.Add(contactLightViewModel.FolderId);
				}
				else if (item.Data is GroupLightViewModel groupLightViewModel)
				{
					result.Add(groupLightViewModel.FolderId);
				}
			}
			return result;
		}

		/// <summary>
		/// The result is the value from the last folder found, and the loop stops at the first
		/// false. An id with no folder keeps the previous value: for ids [5, 7] where 5 allows
		/// changes and 7 is not found the result is true, while a missing first id or an empty
		/// sequence gives false.
		/// </summary>
		private bool CanManipulateFolders(IContactsAccount contactsAccount, IEnumerable<ulong> folderIds)
		{
			var canManupulate = false;
			foreach (ulong folderId in folderIds)
			{
				var folder = contactsAccount.Folders.GetFolder(folderId);
				if (folder is not null)
				{
					canManupulate = folder.CanManipulate();
				}
				if (!canManupulate)
				{
					break;
				}
			}
			return canManupulate;
		}

		/// <summary>
		/// Needs either a clicked row or a non-empty selection, then every account must pass
		/// CanManipulateFolders. Accounts for which GetAccount returns null are skipped and leave
		/// the result unchanged, so a selection made only of such accounts stays deletable.
		/// </summary>
		private bool CanDeleteEntries(VirtualItem? currentSelection)
		{
			var canDelete = currentSelection is not null || Selection.SelectedItemsSnapshot.Any();
			if (canDelete)
			{
				var items = GetSelectedItems(currentSelection);
				foreach (var byAccount in items)
				{
					var contactsAccount = application.GetAccount<IContactsAccount>(byAccount.Key);
					if (contactsAccount is not null)
					{
						var withoutDuplicates = GetFolderIds(byAccount.Value).Distinct();
						canDelete = CanManipulateFolders(contactsAccount, withoutDuplicates);
						if (!canDelete)
						{
							break;
						}
					}
				}
			}
			return canDelete;
		}

		/// <summary>
		/// The inner break leaves only the current account's rows, but the flag stays true, so one
		/// qualifying row in any account is enough.
		/// </summary>
		private bool AnySelectedEntryCanReceiveEmail(VirtualItem? currentSelection)
		{
			var canReceiveEmail = false;
			var selectedItems = GetSelectedItems(currentSelection);
			foreach (var byAccount in selectedItems)
			{
				foreach (var row in byAccount.Value)
				{
					if (row.Data is ContactLightViewModel contactLightViewModel)
					{
						if (string.IsNullOrEmpty(contactLightViewModel.Email))
						{
							continue;
						}
						canReceiveEmail = true;
						break;
					}
					else if (row.Data is GroupLightViewModel groupLightViewModel)
					{
						canReceiveEmail = true;
						break;
					}
				}
			}
			return canReceiveEmail;
		}

		/// <summary>
		/// Contacts without an email are skipped, groups are added as EmailAddressGroup recipients,
		/// and any exception is logged instead of propagating.
		/// </summary>
		private void NewMessage(VirtualItem? currentSelection)
		{
			try
			{
				var recipients = new List<Organizer.Core.EmailAddress>();
				Account? account = null;
				var selectedItems = GetSelectedItems(currentSelection);
				foreach (var byAccount in selectedItems)
				{
					foreach (var row in byAccount.Value)
					{
						if (row.Data is ContactLightViewModel contactLightViewModel)
						{
							if (string.IsNullOrEmpty(contactLightViewModel.Email))
							{
								continue;
							}
							// The "mailto:" prefix is trimmed from the stored email so the compose
							// window receives a bare address.
							recipients.Add(new Organizer.Core.EmailAddress { Address = contactLightViewModel.Email.TrimStart("mailto:"), Name = contactLightViewModel.DisplayName });
						}
						else if (row.Data is GroupLightViewModel groupLightViewModel)
						{
							recipients.Add(new EmailAddressGroup { Account = groupLightViewModel.Account, GroupId = groupLightViewModel.Id, Name = groupLightViewModel.DisplayName });
						}
					}
					// Recipients from every account are collected, but the message is composed
					// from the first account enumerated in the dictionary.
					if (account == null)
					{
						account = byAccount.Key;
					}
				}

				if (recipients.Any())
				{
					// The null-forgiving operator relies on recipients being non-empty only after
					// at least one account was enumerated, which assigned account.
					organizerComposeWindowService.ComposeNewMail(new EmailData { To = recipients }, account!);
				}
			}
			catch (Exception ex)
			{
				logger.LogError(ex);
			}
		}

		/// <summary>
		/// Mirrors NewMessage but builds AccountRecipient entries, with group entries carrying no
		/// address, and has no try/catch of its own.
		/// </summary>
		private void NewMeeting(VirtualItem? currentSelection)
		{
			var recipients = new List<AccountRecipient>();
			Account? account = null;
			var selectedItems = GetSelectedItems(currentSelection);
			foreach (var byAccount in selectedItems)
			{
				foreach (var row in byAccount.Value)
				{
					if (row.Data is ContactLightViewModel contactLightViewModel)
					{
						if (string.IsNullOrEmpty(contactLightViewModel.Email))
						{
							continue;
						}
						recipients.Add(new AccountRecipient(contactLightViewModel.Account, contactLightViewModel.Id, RecipientSource.Contacts, contactLightViewModel.DisplayName, contactLightViewModel.Email?.TrimStart("mailto:"), RecipientType.Email));
					}
					else if (row.Data is GroupLightViewModel groupLightViewModel)
					{
						recipients.Add(new AccountRecipient(groupLightViewModel.Account, groupLightViewModel.Id, RecipientSource.Contacts, groupLightViewModel.DisplayName, null, RecipientType.Group));
					}
				}
				if (account == null)
				{
					account = byAccount.Key;
				}
			}

			if (recipients.Any())
			{
				// The meeting starts at the current local time and ends 30 minutes later; the
				// sender account is the first account enumerated.
				var eventNotification = new CreateEventNotification
				{
					StartDate = DateTime.Now,
					EndDate = DateTime.Now.AddMinutes(30),
					Attendees = recipients,
					HasAttendees = true,
					Account = account
				};

				// The interaction is not awaited; Forget is given the logger.
				CreateMeeting.RaiseAsync(eventNotification).Forget(logger);
			}
		}
		public ContactsListSelectionType SelectionType
		{
			get => selectionType;
			set
			{
				SetProperty(ref selectionType, value);
			}
		}

		/// <summary>
		/// When nothing was clicked, or the clicked row is already in the selection, the snapshot
		/// is copied into new HashSets. Otherwise only the clicked row is used: right-clicking an
		/// unselected contact while three others are selected acts on that contact alone.
		/// </summary>
		private Dictionary<Account, HashSet<VirtualItem>> GetSelectedItems(VirtualItem? currentSelection)
		{
			Dictionary<Account, HashSet<VirtualItem>>? selectedItems = null;
			if (currentSelection is null || Selection.SelectedItemsSnapshot.Any(pair => pair.Value.Contains(currentSelection)))
			{
				selectedItems = Selection.SelectedItemsSnapshot.ToDictionary(pair => pair.Key, pair => new HashSet<VirtualItem>(pair.Value));
			}
			else
			{
				// In case a single item that's not selected is right clicked
				selectedItems = new Dictionary<Account, HashSet<VirtualItem>>
						{
							{ currentSelection.ListItemId.Account, new HashSet<VirtualItem> { currentSelection } }
						};
			}
			return selectedItems;
		}

		private void DeleteEntries(VirtualItem? currentSelection)
		{
			DeleteEntriesAsync(currentSelection).Forget(logger);
		}

		/// <summary>
		/// The selection is read only after the user answers Yes, so it reflects the state at
		/// confirmation, not when the command was invoked.
		/// </summary>
		private async Task DeleteEntriesAsync(VirtualItem? currentSelection)
		{
			var notification = new Notification(InternationalStrings.OSM_DialogCaption, OfficeStrings.OSM_Contacts_DeleteContactsMessage);
			var result = await ConfirmDeleteContactInteraction.RaiseAsync(notification);
			if (result == MessageBoxResult.Yes)
			{
				var selectedItems = GetSelectedItems(currentSelection);
				foreach (var byAccount in selectedItems)
				{
					var contactIds = new List<ulong>();
					var groupIds = new List<ulong>();
					foreach (var row in byAccount.Value)
					{
						if (row.Data is ContactLightViewModel contactLightViewModel)
						{
							contactIds.Add(contactLightViewModel.Id);
						}
						else if (row.Data is GroupLightViewModel groupLightViewModel)
						{
							groupIds.Add(groupLightViewModel.Id);
						}
					}
					// Contacts and groups of each account are deleted in separate service calls,
					// and each call is skipped when its list is empty.
					if (contactIds.Any())
					{
						contactsService.DeleteContacts(contactIds, byAccount.Key);
					}
					if (groupIds.Any())
					{
						contactsService.DeleteGroups(groupIds, byAccount.Key);
					}
				}
			}
		}

		/// <summary>
		/// Does nothing to the list outside folder mode; each tuple becomes a ContactsFolder
		/// carrying the current sort so the new folder is ordered like the rest.
		/// </summary>
		public void AddFolders(IEnumerable<(Account, ulong, bool)> newFolders)
		{
			foreach (var newFolder in newFolders)
			{
				if(ListViewModel is FoldersContactsListViewModel viewModel)
				{
					var folder = new ContactsFolder(newFolder.Item1, newFolder.Item2, newFolder.Item3)
					{
						SortDirection = SortDirection,
						SortType = SortType
					};

					viewModel.AddFolder(folder);

					if (!newFolder.Item3)
					{
						FoldersCount += 1;
					}
				}
			}

			// A freshly added folder may be the first content, so a selection is established only
			// when nothing is selected yet.
			if (!Selection.HasSelectedItems)
			{
				SetInitialSelection(Items);
			}
		}

		/// <summary>
		/// Builds a ContactsFolder from the same tuple shape as AddFolders to identify the folder
		/// to remove, and leaves the selection unchanged.
		/// </summary>
		public void RemoveFolders(IEnumerable<(Account, ulong, bool)> removedFolders)
		{
			foreach (var removedFolder in removedFolders)
			{
				if(ListViewModel is FoldersContactsListViewModel viewModel)
				{
					ContactsFolder folder = new(removedFolder.Item1, removedFolder.Item2, removedFolder.Item3)
					{
						SortDirection = SortDirection,
						SortType = SortType
					};
					viewModel.RemoveFolder(folder);
					if (!removedFolder.Item3)
					{
						FoldersCount -= 1;
					}
				}
			}
		}

		public Account? CurrentAccount { get; private set; }

		public VirtualItemSelection Selection
		{
			get { return selection; }
			set { SetProperty(ref selection, value); }
		}

		/// <summary>
		/// The old list is unsubscribed and disposed before the new view is built, and events are
		/// attached only after CreateView has set Items. Mode is raised even when the new value is
		/// null.
		/// </summary>
		public ContactsListViewModelBase ListViewModel
		{
			get => listViewModel;
			set
			{
				var oldValue = listViewModel;
				if (SetProperty(ref listViewModel, value))
				{
					if (oldValue != null)
					{
						oldValue.InvalidationRequired -= CalendarListViewModel_InvalidationRequired;
						oldValue.CountChanged -= CalendarListViewModel_CountChanged;
						oldValue.Dispose();
					}

					if (listViewModel != null)
					{
						CreateView();

						listViewModel.InvalidationRequired += CalendarListViewModel_InvalidationRequired;
						listViewModel.CountChanged += CalendarListViewModel_CountChanged;

						RaiseCanExecuteChanged();
						RaisePropertyChanged(nameof(Count));
					}

					RaisePropertyChanged(nameof(Mode));
				}
			}
		}

		/// <summary>
		/// Always computed from Items, returning 0 when there are none; assignments are ignored.
		/// </summary>
		public override int Count
		{
			get => Items?.Count ?? 0;
			set { }
		}

		protected override void CreateView()
		{
			if (ListViewModel is not null)
			{
				// The item source is created with the current sort, and the initial selection is
				// applied before it is published through Items.
				var items = ListViewModel.VirtualItemSourceFactory(SortDirection, SortType);
				SetInitialSelection(items);

				Items = items;
				ListViewModel.InitializeCommands(this, Selection);
				RaisePropertyChanged(nameof(Count));
			}
		}

		/// <summary>
		/// Only for a search folder, a selected second-level row is reselected by its level and id
		/// in the new source. In every other case, or if that fails, the first non-group item is
		/// selected when the source has items.
		/// </summary>
		private void SetInitialSelection(IVirtualItemsSource? items)
		{
			VirtualItem? virtualItem = null;

			if (accountItem is SearchFolder)
			{
				var selectedFolder = Selection.SelectedItem;

				// Preserve the selection of a second-level item
				if (selectedFolder?.Level == 2)
				{
					virtualItem = items?.SetSelected(selectedFolder.Level, selectedFolder.ListItemId);
				}
			}

			if (virtualItem == null && items.Count > 0)
			{
				items.SelectFirstNonGroupItem();
			}
		}

		/// <summary>
		/// A null argument clears CurrentAccount and builds the folder list; otherwise the dynamic
		/// cast selects the LoadInternal overload at runtime from the item's actual type.
		/// </summary>
		public void Load(AccountSortItem? accountSortItem)
		{
			if (accountSortItem is null)
			{
				CurrentAccount = null;
				LoadInternal();
			}
			else
			{
				CurrentAccount = accountSortItem.Account;
				LoadInternal((dynamic)accountSortItem);
			}
		}

		/// <summary>
		/// The search folder's sort and filter columns are applied before the list is created, so
		/// the factory receives them.
		/// </summary>
		private void LoadInternal(SearchFolder searchFolder)
		{
			DisableCreateView(() =>
			{
				disableCreateView = true;
				accountItem = searchFolder;

				SortType = accountItem.SortType;
				SortDirection = accountItem.SortDirection;
				FilterColumns = accountItem.FilterColumns;

				// Stored so the list can be rebuilt later; it reads SortDirection and SortType
				// when invoked, so a rebuild uses the sort current at that time.
				refreshAction = () =>
				{
					CreateContactListViewModel(contactsSearchViewModelFactory(accountItem as SearchFolder, SortDirection, SortType));
				};

				refreshAction();
			});
		}

		private void LoadInternal()
		{
			DisableCreateView(() =>
			{
				CreateContactListViewModel(folderContactsViewModelFactory(SortDirection, SortType));
			});
		}

		private void CreateContactListViewModel(ContactsListViewModelBase viewModel)
		{
			ListViewModel = viewModel;
			// Command states are refreshed again through the dispatcher after the setter's own
			// immediate refresh.
			dispatcher.InvokeAsync(RaiseCanExecuteChanged);
		}

		/// <summary>
		/// Refreshes the two base sort commands and the three selection commands, so all are
		/// re-evaluated together.
		/// </summary>
		protected override void RaiseCanExecuteChanged()
		{
			SortByCommand.RaiseCanExecuteChanged();
			ChangeSortDirectionCommand.RaiseCanExecuteChanged();
			NewMessageCommand.RaiseCanExecuteChanged();
			NewMeetingCommand.RaiseCanExecuteChanged();
			DeleteCommand.RaiseCanExecuteChanged();
		}

		public AppointmentSelectionViewModel? AppointmentSelectionViewModel
		{
			get
			{
				return appointmentSelectionViewModel;
			}

			set
			{
				SetProperty(ref appointmentSelectionViewModel, value);
			}
		}

		/// <summary>
		/// Returns a new notification instance on every read.
		/// </summary>
		public CreateEventNotification NewMeetingNotification => new CreateEventNotification { HasAttendees = true };

		/// <summary>
		/// Creates a new wrapper on every access, casting Items to IVirtualCollectionViewManager.
		/// </summary>
		IVirtualItems IVirtualItemsProvider.Items => new Organizer.Wpf.VirtualItems((IVirtualCollectionViewManager)Items);

		/// <summary>
		/// All updates run through the dispatcher, so command states and the derived properties are
		/// updated there rather than inline in the event.
		/// </summary>
		private void SelectionInfo_SelectionChanged(object sender, EventArgs e)
		{
			dispatcher.InvokeAsync(() =>
			{
				RaiseCanExecuteChanged();

				if (Selection.HasSelectedItems)
				{
					// The context always follows Selection.SelectedItem, and its id type is cast
					// from the list id type to the contacts enum.
					ListItemViewContext = new ListItemViewContext
					{
						Account = Selection.SelectedItem!.ListItemId.Account,
						Id = Selection.SelectedItem.ListItemId.Id,
						Type = (OfficeSuite.Contacts.Core.Enums.ContactListItemIdType)Selection.SelectedItem.ListItemId.Type
					};

					// A single selection is classified by the row's data type, and any other data
					// type maps to None; more than one selected row maps to MultiSelection.
					if (Selection.IsSingleSelection)
					{
						if (Selection.SelectedItem.Data is ContactLightViewModel)
						{
							SelectionType = ContactsListSelectionType.Contact;
						}
						else if(Selection.SelectedItem.Data is GroupLightViewModel)
						{
							SelectionType = ContactsListSelectionType.Group;
						}
						else
						{
							SelectionType = ContactsListSelectionType.None;
						}
					}
					else
					{
						SelectionType = ContactsListSelectionType.MultiSelection;
					}
				}
				else
				{
					ListItemViewContext = null;
					SelectionType = ContactsListSelectionType.None;
				}
			});

		}

		/// <summary>
		/// Forwards to the base SortType.
		/// </summary>
		SortType ISortTypeProvider.SortType => SortType;

		SortDirection ISortDirectionProvider.SortDirection => SortDirection;
	}
}
