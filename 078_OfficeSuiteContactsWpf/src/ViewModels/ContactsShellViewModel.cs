/*
 * Main contacts view model that connects the folder tree, the contact list, the details pane and
 * the search bar. Bindings made in the constructor send the selected list item's context to the
 * details pane, pass checked and unchecked folders to the list as (account, id, isRoot) tuples,
 * and copy LastSelectedFolder to the list. On each change of the tree's selected item, the default
 * search type is reset and the search is cleared. The search bar's SearchExecuted event leads to
 * LoadSearch, which either loads a SearchFolder into the list or, when the text is blank, returns
 * a list in search mode to showing the checked folders. While LoadSearch changes the selection
 * itself, disableMailItemLoad stops the selection handler from running.
 */
using OfficeSuite.Contacts.Wpf.Controls.TreeView;
using OfficeSuite.Contacts.Wpf.Core;
using OfficeSuite.Contacts.Wpf.Enums;
using OfficeSuite.Contacts.Wpf.ViewModels.MainLayout;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using Prism.Commands;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Framework;
using System.Windows.Threading;
using Account = OfficeSuite.Organizer.Common.Data.Account;

namespace OfficeSuite.Contacts.Wpf.ViewModels
{
    public class ContactsShellViewModel : ShellViewModelBase
    {
        /// <summary>
        /// True only while LoadSearch runs, so that its own change to SelectedItem does not reset
        /// the search it is starting.
        /// </summary>
        private bool disableMailItemLoad = false;
        /// <summary>
        /// True only while OnSelectedMailAccountItemChanged is clearing the search bar.
        /// </summary>
        private bool clearingSearch;
        /// <summary>
        /// Keeps the constructor's bindings referenced for the lifetime of this view model.
        /// </summary>
        private readonly List<IBinding> bindings = new();

        public ContactsShellViewModel(
            IDispatcher dispatcher,
            IApplication application,
            ILogger logger,
            ContactsSearchBarViewModel searchBarViewModel,
            ContactsStatusBarViewModel statusBarViewModel,
            ContactsRibbonBarViewModel ribbonBarViewModelBase,
            ActivitiesViewModel activitiesViewModel,
            ContactsFoldersViewModel contactsFoldersViewModel,
            ContactsListLayoutViewModel contactsListLayoutViewModel,
            DetailsMainLayoutViewModel detailsMainLayoutViewModel,
            ShowProgressInteractionRequest showProgressInteractionRequest) : base(
                dispatcher,
                application,
                logger,
                statusBarViewModel,
                ribbonBarViewModelBase,
                activitiesViewModel,
                showProgressInteractionRequest)
        {
            this.ShowAddressbookCommand = new DelegateCommand(ShowAddressbookCommandExecuted) { IsActive = true };
            this.NewContactCommand = new DelegateCommand<CreateContactNotification>(ExecuteNewContactCommand) { IsActive = true };
            this.NewGroupCommand = new DelegateCommand<CreateGroupNotification>(ExecuteNewGroupCommand) { IsActive = true };

            this.ContactsFoldersViewModel = contactsFoldersViewModel;
            this.ContactsListLayoutViewModel = contactsListLayoutViewModel;
            this.DetailsMainLayoutViewModel = detailsMainLayoutViewModel;
            this.SearchBarViewModel = searchBarViewModel;

            // Each new list item context reloads the details pane.
            this.bindings.Add(
                this.ContactsListLayoutViewModel.BindProperty(viewModel => viewModel.ListItemViewContext)
                .ToCommand(context =>
                {
                    this.DetailsMainLayoutViewModel.Load(context);
                }));

            // Checking a folder in the tree adds it to the list's set of shown folders, and
            // unchecking removes it, both passed as (account, folder id, is root) tuples.
            this.bindings.Add(
                this.ContactsFoldersViewModel.BindCollection(x => x.CheckedContactsAccountItems)
                .OnAdd(newItems =>
                {
                    this.ContactsListLayoutViewModel.AddFolders(
                        newItems
                        .Select(x =>
                            (x.Account.Account,
                            x.Id,
                            x.IsRoot))
                        );
                })
                .OnRemove(oldItems =>
                {
                    this.ContactsListLayoutViewModel.RemoveFolders(
                        oldItems
                        .Select(x =>
                            (x.Account.Account,
                            x.Id,
                            x.IsRoot))
                        );
                }));

            this.bindings.Add(
                this.ContactsFoldersViewModel
                .BindProperty(x => x.LastSelectedFolder)
                .ToCommand(folder =>
                {
                    this.ContactsListLayoutViewModel.LastSelectedFolder = folder;
                }));

            // Runs at DispatcherPriority.Send; the When filter drops selection changes made while
            // disableMailItemLoad is true, such as the one LoadSearch makes.
            this.bindings.Add(
                this.ContactsFoldersViewModel
                .BindPropertyAsync(m => m.SelectedItem, DispatcherPriority.Send)
                .When(selectedFolder => !this.disableMailItemLoad)
                .ToCommand(OnSelectedMailAccountItemChanged));
            this.SearchBarViewModel.SearchExecuted += this.SearchBarViewModel_SearchExecuted;
        }

        /// <summary>
        /// A concrete folder that is not an account root makes CurrentFolder the default search
        /// type, while a root or no selection makes it AllFolders; the search is then cleared, and
        /// try/finally resets clearingSearch even if Clear throws.
        /// </summary>
        private void OnSelectedMailAccountItemChanged(ContactsAccountItemViewModel? selectedMailAccountItem)
        {
            if (selectedMailAccountItem != null && selectedMailAccountItem is not ContactsAccountRootViewModel)
            {
                this.SearchBarViewModel.DefaultSearchType = SearchType.CurrentFolder;
            }
            else
            {
                this.SearchBarViewModel.DefaultSearchType = SearchType.AllFolders;
            }

            try
            {
                this.clearingSearch = true;
                this.SearchBarViewModel.Clear();
            }
            finally
            {
                this.clearingSearch = false;
            }
        }

        private void SearchBarViewModel_SearchExecuted(object sender, EventArgs e)
        {
            // Reads the search bar's text and type at the moment the event is raised.
            this.LoadSearch(this.SearchBarViewModel.SearchText, this.SearchBarViewModel.SearchType);
        }

        /// <summary>
        /// Non-blank text starts a search, while blank text ends one only if the list is currently
        /// in Search mode; in any other case nothing happens.
        /// </summary>
        private void LoadSearch(string searchText, SearchType searchType)
        {
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                try
                {
                    // Must be set before SelectedItem is assigned below, or the selection binding
                    // would clear the search bar while this search is loading.
                    this.disableMailItemLoad = true;
                    var selectedFolder = this.ContactsFoldersViewModel.SelectedItem;
                    // With nothing selected, falls back to the last selected folder.
                    selectedFolder ??= this.ContactsFoldersViewModel.LastSelectedFolder;

                    // Without any folder, only an AllAccounts search goes ahead.
                    if (selectedFolder != null || searchType == SearchType.AllAccounts)
                    {
                        // For AllAccounts the tree selection is cleared; otherwise the folder
                        // found above, which may be the fallback, becomes the selection.
                        this.ContactsFoldersViewModel.SelectedItem = searchType != SearchType.AllAccounts ? selectedFolder : null;

                        // With no folder, the search uses the application's default account and
                        // folder id 0.
                        Account account = selectedFolder?.Account?.Account ?? this.application.DefaultAccount;
                        ulong selectedFolderId = selectedFolder?.Id ?? 0;
                        // The search takes the list's current sort type and direction.
                        var searchFolder = new SearchFolder(account, searchText, this.SearchBarViewModel.SearchType, selectedFolderId)
                        {
                            SortType = this.ContactsListLayoutViewModel.SortType,
                            SortDirection = this.ContactsListLayoutViewModel.SortDirection,
                        };
                        this.ContactsListLayoutViewModel.Load(searchFolder);
                    }
                }
                finally
                {
                    this.disableMailItemLoad = false;
                }
            }
            else if (this.ContactsListLayoutViewModel.Mode == ContactsListMode.Search)
            {
                // folders selection does not change, but we need to raise SelectedItem - so the contact folders will be loaded
                if (this.ContactsFoldersViewModel.SelectedItem == null)
                {
                    this.ContactsFoldersViewModel.SelectedItem = this.ContactsFoldersViewModel.LastSelectedFolder;
                }

                // A snapshot of the checked folders, taken before Load(null), is added back to the
                // list afterwards.
                var folders = this.ContactsFoldersViewModel.CheckedContactsAccountItems
                    .Select(x =>
                        (x.Account.Account,
                        x.Id,
                        x.IsRoot))
                    .ToList();

                this.ContactsListLayoutViewModel.Load(null);
                this.ContactsListLayoutViewModel.AddFolders(folders);
            }
        }

        /// <summary>
        /// The interaction task is not awaited; it is passed to Forget together with the logger.
        /// </summary>
        private void ExecuteNewContactCommand(CreateContactNotification notification)
        {
            CreateContactInteraction.RaiseAsync(notification).Forget(this.logger);
        }

        /// <summary>
        /// The shell's generic "new item" action creates a contact.
        /// </summary>
        public override ICommand NewItemCommand => this.NewContactCommand;

        public ICommand NewContactCommand { get; }

        public ICommand NewGroupCommand { get; }

        public InteractionRequest<CreateContactNotification> CreateContactInteraction { get; } = new();

        public InteractionRequest<CreateGroupNotification> CreateGroupInteraction { get; } = new();

        public InteractionRequest<ShowAddressbookWindowNotification> ShowAddressbookWindowInteraction { get; } = new();

        private void ExecuteNewGroupCommand(CreateGroupNotification notification)
        {
            CreateGroupInteraction.RaiseAsync(notification).Forget(this.logger);
        }

        public ICommand ShowAddressbookCommand { get; }

        private void ShowAddressbookCommandExecuted()
        {
            var notification = new ShowAddressbookWindowNotification();

            this.ShowAddressbookWindowInteraction.RaiseAsync(notification).Forget(this.logger);
        }

        public ContactsFoldersViewModel ContactsFoldersViewModel { get; }

        public ContactsListLayoutViewModel ContactsListLayoutViewModel { get; }

        public DetailsMainLayoutViewModel DetailsMainLayoutViewModel { get; }

        public SearchBarViewModel SearchBarViewModel { get; set; }

        /// <summary>
        /// Does nothing if the folder is not found; a match becomes the selection, which through
        /// the selection binding also resets the search.
        /// </summary>
        public override void OpenFolder(Account account, ulong folderId)
        {
            ContactsAccountItemViewModel? folder = this.ContactsFoldersViewModel.GetFolder(account, folderId);
            if (folder != null)
            {
                this.ContactsFoldersViewModel.SelectedItem = folder;
            }
        }
    }
}
