/*
 * Connects the mail window's child view models: the menu bar, folder tree, message list, details
 * panel, status bar and search bar. The constructor sets up bindings that pass zoom, sort, filter,
 * layout and folder-selection changes between them. Selecting a folder, running a search or
 * opening a message all end in MainLayoutMailListViewModel.Load, given either a MailFolder or a
 * SearchFolder. Each change to the list's MailViewContext reloads the details panel on the
 * dispatcher. A MessageLoadLock flag is held while code sets the tree selection itself, so the
 * selection binding does not load the list a second time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using Prism.Commands;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Common.DataTransfer;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Wpf.ViewModels.SignatureManager;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Settings;
using AccountFolder = OfficeSuite.Organizer.Core.AccountFolder;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailShellViewModel : ShellViewModelBase
    {
        private readonly IMailApplication mailApplication;
        private readonly IChangeLoginWindowService changeLoginWindowService;
        private readonly ILayoutSettings layoutSettings;
        private readonly Data.IMailPreferencesService preferencesService;
        private readonly IApplicationSettingsRepository applicationSettingsRepository;

        /// <summary>
        /// Holds every IBinding the constructor creates; in this class it is only ever added to.
        /// </summary>
        private readonly List<IBinding> bindings = new List<IBinding>();
        
        public readonly ILocalizationService localizationService;
        public readonly DelegateCommand SyncMailCommand;

        public DelegateCommand<MailLayoutType?> ChangeMailLayoutTypeCommand { get; }
        public DelegateCommand<MailLayoutOptions?> ChangeMailLayoutOptionsCommand { get; }
        public DelegateCommand ToggleMailMessagesListViewTypeCommand { get; set; }
        public DelegateCommand<AccountItem> OpenFolderAndSelectMessageCommand { get; set; }

        public MailShellViewModel(IDispatcher dispatcher,
            IMailApplication mailApplication, ILogger logger, ILocalizationService localizationService,
            IChangeLoginWindowService changeLoginWindowService, ITimeChangedService timeChangedService,
            MailMenuBarViewModel mailMenuBarViewModel, MailFoldersTreeViewModel mailFoldersTreeViewModel,
            MailDetailsViewModel mailDetailsViewModel, MailStatusBarViewModel statusBarViewModel,
            MailSearchBarViewModel searchBarViewModel, MainLayoutMailListViewModel2 mainLayoutMailListViewModel,
            UnseenMessagesNotificator unseenMessagesNotificator, ILayoutSettings layoutSettings, Data.IMailPreferencesService preferencesService,
            MailRibbonBarViewModel mailRibbonBarViewModel, ActivitiesViewModel activitiesViewModel,
            IApplicationSettingsRepository applicationSettingsRepository, ShowProgressInteractionRequest showProgressInteractionRequest) :
            base(dispatcher, mailApplication, logger, statusBarViewModel, mailRibbonBarViewModel, activitiesViewModel, showProgressInteractionRequest)
        {
            this.mailApplication = mailApplication;
            this.changeLoginWindowService = changeLoginWindowService;
            this.MailMenuBarViewModel = mailMenuBarViewModel;
            this.localizationService = localizationService;
            this.MailFoldersTreeViewModel = mailFoldersTreeViewModel;
            this.MailDetailsViewModel = mailDetailsViewModel;
            StatusBarViewModel = statusBarViewModel;
            this.SearchBarViewModel = searchBarViewModel;
            this.MainLayoutMailListViewModel = mainLayoutMailListViewModel;
            // The new-mail task is passed to Forget with the logger instead of being awaited, so
            // the command returns before the new mail is created.
            NewItemCommand = new DelegateCommand<Account>(acc => mailFoldersTreeViewModel.CreateNewMail(acc).Forget(logger)) { IsActive = true };

            // Tree selection changes reach OnSelectedMailAccountItemChanged only while
            // messageLoadLock is not held. LoadSearch and OpenFolderAndSelectMessageExecuted hold
            // the lock while they set SelectedMailAccountItem, so those writes do not start a
            // folder load of their own.
            bindings.Add(this.MailFoldersTreeViewModel.BindPropertyAsync(m => m.SelectedMailAccountItem)
                .When(selectedFolder => !messageLoadLock.Locked)
                .ToCommand(OnSelectedMailAccountItemChanged));
            // A zoom change in the status bar goes to the details panel and is stored in layout
            // settings. Together with the two bindings below, a change in any of the three places
            // reaches the other two.
            bindings.Add(this.StatusBarViewModel.ZoomViewModel.BindProperty(s => s.ZoomLevel).ToCommand(value =>
                {
                    this.MailDetailsViewModel.ZoomLevel = value;
                    layoutSettings.MainWindowMailViewerZoomLevel = value;
                }));

            // This binding runs both ways, so a zoom set on the details panel also moves the
            // status bar's zoom control.
            bindings.Add(this.MailDetailsViewModel.BindProperty(p => p.ZoomLevel).ToProperty(this.StatusBarViewModel.ZoomViewModel, source => source.ZoomLevel, Mode.TwoWay));

            this.SearchBarViewModel.SearchExecuted += SearchBarViewModel_SearchExecuted;

            // Switching to the Mail layout clears the unseen flag. Unseen messages are only
            // signalled in other layouts, as the handler further down shows. The window's Print runs the
            // message list's print only while the Mail layout shows.
            bindings.Add(layoutSettings.BindProperty(p => p.MainLayoutType)
                .ToCommand(value =>
                {
                    MainLayoutMailListViewModel.PrintCommand.IsActive = value == MainLayoutType.Mail;
                    if (value == MainLayoutType.Mail)
                    {
                        HasUnseenMessages = false;
                    }
                }));

            // Sets the print command's state from the layout type in effect at construction, not
            // only on later changes.
            MainLayoutMailListViewModel.PrintCommand.IsActive = layoutSettings.MainLayoutType == MainLayoutType.Mail;
            // Each time the list's MailViewContext changes, the details panel is reloaded through
            // LoadMailViewContext.
            bindings.Add(MainLayoutMailListViewModel.BindProperty(m => m.MailViewContext).ToCommand(LoadMailViewContext));

            // The menu bar's filter goes through the list's FilterCommand, which refreshes the list (its
            // FilterColumns setter alone does not).
            bindings.Add(this.MailMenuBarViewModel.BindProperty(o => o.MailMessagesFilterColumns)
                .ToCommand(filterColumns => MainLayoutMailListViewModel.FilterCommand.Execute(filterColumns)));

            // Sorting is one-way, from the menu bar to the list, unlike filtering, which goes
            // through FilterCommand.
            bindings.Add(this.MailMenuBarViewModel.BindProperty(o => o.MailMessagesSortType)
                .ToProperty(MainLayoutMailListViewModel, o => o.SortType));

            bindings.Add(layoutSettings.BindProperty(l => l.MainWindowMailViewerZoomLevel)
                .ToProperty(this.MailDetailsViewModel, t => t.ZoomLevel));
            // Starts the details panel at the stored zoom level.
            this.MailDetailsViewModel.ZoomLevel = layoutSettings.MainWindowMailViewerZoomLevel;

            this.UnseenMessagesNotificator = unseenMessagesNotificator;
            this.layoutSettings = layoutSettings;
            this.preferencesService = preferencesService;
            this.applicationSettingsRepository = applicationSettingsRepository;
            this.UnseenMessagesNotificator.UnseenMessagesReceived += UnseenMessagesNotificator_UnseenMessagesReceived;

            // The sync command can run only while mailApplication.IsOnline is true.
            // MailApplicationOnStateChanged asks for CanExecute again whenever the online state
            // changes.
            this.SyncMailCommand = new DelegateCommand(SyncMailExecuted, SyncMailCanExecute) { IsActive = true };
            ChangeMailLayoutTypeCommand = new DelegateCommand<MailLayoutType?>(mailLayoutType => ChangeMailLayoutType(mailLayoutType.Value));
            ChangeMailLayoutOptionsCommand = new DelegateCommand<MailLayoutOptions?>(mailLayoutOptions => ChangeMailLayoutOptions(mailLayoutOptions.Value));

            OpenFolderAndSelectMessageCommand = new DelegateCommand<AccountItem>(OpenFolderAndSelectMessageExecuted);
            ToggleMailMessagesListViewTypeCommand = new DelegateCommand(ToggleMailMessagesListViewTypeExecuted);
            OpenFolderAndSelectMessageCommand = new DelegateCommand<AccountItem>(accountMessage => OpenFolderAndSelectMessageExecuted(accountMessage));
            // On a date change, property-changed is raised for CurrentDay so its bound text is
            // recalculated.
            timeChangedService.DateChanged += (_, _) => RaisePropertyChanged(nameof(CurrentDay));
            mailApplication.IsOnlineChanged += MailApplicationOnStateChanged;
            // Clears the message list when the account it shows is being removed.
            application.AccountRemoving += Application_AccountRemoving;

            // Only switches to Threads when ShowThreads is set; otherwise the list keeps its own
            // starting mode.
            if (applicationSettingsRepository.Read<IGeneralSettings>().ShowThreads)
            {
                mainLayoutMailListViewModel.ViewMode = ViewMode.Threads;
            }
        }

        /// <summary>
        /// Flips the list between Threads and Messages and saves the result to ShowThreads, which
        /// the constructor reads next time. For example, Messages becomes Threads and ShowThreads
        /// is written as true.
        /// </summary>
        private void ToggleMailMessagesListViewTypeExecuted()
        {
            mainLayoutMailListViewModel.ViewMode = mainLayoutMailListViewModel.ViewMode == ViewMode.Threads ? ViewMode.Messages : ViewMode.Threads;
            applicationSettingsRepository.Write(settings =>
            {
                settings.ShowThreads = mainLayoutMailListViewModel.ViewMode == ViewMode.Threads;
            });
        }

        /// <summary>
        /// Resets the layout options to None before changing the type, so an option such as
        /// HideReadingPanel from the old layout does not carry over. It then reloads the details
        /// panel for the message already selected.
        /// </summary>
        private void ChangeMailLayoutType(MailLayoutType mailLayoutType)
        {
            this.layoutSettings.MailLayoutOptions = MailLayoutOptions.None;
            this.layoutSettings.MailLayoutType = mailLayoutType;
            LoadMailViewContext(MainLayoutMailListViewModel.MailViewContext);
        }
        /// <summary>
        /// The given value replaces all option flags. The reload makes a change to HideReadingPanel
        /// show at once.
        /// </summary>
        private void ChangeMailLayoutOptions(MailLayoutOptions mailLayoutOptions)
        {
            this.layoutSettings.MailLayoutOptions = mailLayoutOptions;
            LoadMailViewContext(MainLayoutMailListViewModel.MailViewContext);
        }

        /// <summary>
        /// With HideReadingPanel set, the details panel is loaded with null and shows no message;
        /// otherwise it gets the list's context. The work runs at ApplicationIdle priority, so
        /// other pending dispatcher work, such as binding updates, runs first.
        /// </summary>
        private void LoadMailViewContext(MailViewContext mailViewContext)
        {
            // to avoid conflicts between binding changes
            dispatcher.InvokeAsync(() =>
            {
                var mailMessageViewContext = layoutSettings.MailLayoutOptions.HasFlag(MailLayoutOptions.HideReadingPanel) ? null : mailViewContext;
                logger.LogInfo($"MailShellViewModel.LoadMailViewContext: Loading message {mailMessageViewContext?.MailMessage?.Id} {mailMessageViewContext?.MailMessage?.Subject}");
                MailDetailsViewModel.Load(mailMessageViewContext);
            }, DispatcherPriority.ApplicationIdle);
        }

        private void Application_AccountRemoving(object sender, AccountEventArgs e)
        {
            // Accounts other than the one the list shows are ignored here.
            if (MainLayoutMailListViewModel.CurrentAccount == e.Account)
            {
                MainLayoutMailListViewModel.Load(null);
            }
        }

        public SearchBarViewModel SearchBarViewModel { get; set; }

        private void SearchBarViewModel_SearchExecuted(object sender, EventArgs e)
        {
            LoadSearch(SearchBarViewModel.SearchText, SearchBarViewModel.SearchType);
        }

        /// <summary>
        /// With non-blank text, a search folder is built and loaded while the lock is held. With
        /// blank text, if the list is in Search mode and nothing is selected in the tree, the
        /// selection goes back to the highlighted or previously selected folder. That write is made
        /// without the lock, so the selection binding loads that folder again.
        /// </summary>
        private void LoadSearch(string searchText, Organizer.Core.Enums.SearchType searchType)
        {
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                using (messageLoadLock.Lock())
                {
                    MailAccountItemViewModel folder = MailFoldersTreeViewModel.SelectedMailAccountItem;
                    // Searching from an account root uses that account's inbox as the folder.
                    if (folder is MailAccountRootViewModel)
                    {
                        folder = MailFoldersTreeViewModel.GetInbox(folder.Account.Account);
                    }
                    else
                    {
                        // Fallback order: the current selection, then the highlighted item, then
                        // the previously selected item. If all are null, no search is loaded.
                        folder = MailFoldersTreeViewModel.SelectedMailAccountItem ?? MailFoldersTreeViewModel.HighlightItem ?? MailFoldersTreeViewModel.PreviouslySelectedItem;
                    }
                    if (folder != null)
                    {
                        // Clears the tree selection while the lock is held, so the selection
                        // binding does not reload a folder over the search results.
                        MailFoldersTreeViewModel.SelectedMailAccountItem = null;
                        // when searching in all folders, no folder should be highlighted in the tree view because the search results are not from a specific folder
                        MailFoldersTreeViewModel.HighlightItem = searchType == Organizer.Core.Enums.SearchType.AllFolders ? null : folder;
                        var account = folder?.Account?.Account;
                        account ??= mailApplication.DefaultAccount;
                        var currentFolderId = folder?.Id ?? 0;
                        // Copies the list's current sort and filter into the search folder, so
                        // results keep the ordering and filtering already in use.
                        var searchFolder = new SearchFolder(account, searchText, SearchBarViewModel.SearchType, currentFolderId)
                        {
                            SortType = MainLayoutMailListViewModel.SortType,
                            SortDirection = MainLayoutMailListViewModel.SortDirection,
                            FilterColumns = MainLayoutMailListViewModel.FilterColumns
                        };
                        MainLayoutMailListViewModel.Load(searchFolder);
                    }
                }
            }
            else if (MainLayoutMailListViewModel.Mode == MailListMode.Search && MailFoldersTreeViewModel.SelectedMailAccountItem == null)
            {
                // show the state before search
                MailFoldersTreeViewModel.SelectedMailAccountItem = MailFoldersTreeViewModel.HighlightItem ?? MailFoldersTreeViewModel.PreviouslySelectedItem;
            }
        }

        /// <summary>
        /// Checks the lock again besides the binding's When filter. The preferences service turns
        /// the account folder, which is null when nothing is selected, into a MailFolder. A null
        /// result leaves the list unchanged.
        /// </summary>
        private void LoadMailAccountItem(MailAccountItemViewModel selectedMailAccountItem)
        {
            if (!messageLoadLock.Locked)
            {
                MailFolder mailFolder = preferencesService.LoadPreferences(selectedMailAccountItem?.AccountFolder);
                if (mailFolder != null)
                {
                    MainLayoutMailListViewModel.Load(mailFolder);
                }
            }
        }

        private void MailApplicationOnStateChanged(object sender, EventArgs e)
        {
            SyncMailCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Unseen messages are only flagged while another main layout is showing.
        /// </summary>
        private void UnseenMessagesNotificator_UnseenMessagesReceived(object sender, EventArgs e)
        {
            if (layoutSettings.MainLayoutType != MainLayoutType.Mail)
            {
                HasUnseenMessages = true;
            }
        }
        
        private bool hasUnseenMessages = false;
        /// <summary>
        /// Set by the unseen-messages handler and cleared by the layout-type binding when the Mail
        /// layout is shown.
        /// </summary>
        public bool HasUnseenMessages
        {
            get => hasUnseenMessages;
            set => SetProperty(ref hasUnseenMessages, value);
        }

        /// <summary>
        /// Exceptions are caught and logged here because this is async void and the caller cannot
        /// await it. The finally block asks for CanExecute again whether the sync succeeded or
        /// failed.
        /// </summary>
        private async void SyncMailExecuted()
        {
            try
            {
                await mailApplication.SynchronizeAllAccounts();
            }
            catch (Exception e)
            {
                logger.LogError(e);
            }
            finally
            {
                SyncMailCommand.RaiseCanExecuteChanged();
            }
        }

        public bool SyncMailCanExecute()
        {
            return mailApplication.IsOnline;
        }

        public UnseenMessagesNotificator UnseenMessagesNotificator { get; set; }

        private MainLayoutMailListViewModel2 mainLayoutMailListViewModel;
        public MainLayoutMailListViewModel2 MainLayoutMailListViewModel
        {
            get => mainLayoutMailListViewModel;
            set => SetProperty(ref mainLayoutMailListViewModel, value);
        }

        public MailMenuBarViewModel MailMenuBarViewModel { get; }
        public MailFoldersTreeViewModel MailFoldersTreeViewModel { get; set; }
        public MailDetailsViewModel MailDetailsViewModel { get; set; }
        public AccountSignaturesViewModel ManageAccountSignaturesViewModel { get; set; }

        /// <summary>
        /// A format string longer than one character is a custom format, so " d " gives the day of
        /// the month without a leading zero, not the short date. On the 7th it gives " 7 ", and
        /// Trim turns that into "7".
        /// </summary>
        public string CurrentDay => DateTime.Now.Date.ToString(" d ", localizationService.CultureInfo).Trim();

        /// <summary>
        /// Unsubscribes from the notificator before the base class cleans up.
        /// </summary>
        public override void Cleanup()
        {
            UnseenMessagesNotificator.UnseenMessagesReceived -= UnseenMessagesNotificator_UnseenMessagesReceived;

            base.Cleanup();
        }

        /// <summary>
        /// An ordinary folder that is not an inbox makes CurrentFolder the default search scope.
        /// Null, an account root or an inbox makes it CurrentAccount. The search bar is cleared
        /// before the new folder loads.
        /// </summary>
        private void OnSelectedMailAccountItemChanged(MailAccountItemViewModel selectedMailAccountItem)
        {
            if (selectedMailAccountItem is not null and not MailAccountRootViewModel and not { IsInbox: true })
            {
                SearchBarViewModel.DefaultSearchType = Organizer.Core.Enums.SearchType.CurrentFolder;
            }
            else
            {
                SearchBarViewModel.DefaultSearchType = Organizer.Core.Enums.SearchType.CurrentAccount;
            }
            SearchBarViewModel.Clear();
            LoadMailAccountItem(selectedMailAccountItem);
        }

        /// <summary>
        /// Asks the user whether to trust a certificate for the account, with its mail address in
        /// the message. On Yes, the certificate is allowed permanently if the checkbox was ticked,
        /// or for this session only if not, and the method returns true. Any other answer records
        /// nothing and returns false.
        /// </summary>
        public async Task<bool> ShowUntrustedCertificateConfirmation(Account account, CertificateInfo certificateInfo)
        {
            var mailAccount = application.GetAccount<IMailAccount>(account);
            var notification = new Notification(OfficeStrings.OSM_AllowUntrustedCertificateTitle, string.Format(OfficeStrings.OSM_AllowUntrustedCertificateMessage, mailAccount.MailAddress));
            var messageBoxResult = await ConfirmationCertificateInteraction.RaiseAsync(notification);
            var isAllowed = false;
            if (messageBoxResult.MessageBoxResult == QuareFen.Wpf.Dialogs.MessageBoxResult.Yes)
            {
                var certificatesSettingsHelper = mailAccount.CertificatesSettingsHelper;
                if (messageBoxResult.CheckboxChecked)
                {
                    certificatesSettingsHelper.AddAllowedUntrustedCertificatePermanent(certificateInfo);
                }
                else
                {
                    certificatesSettingsHelper.AddAllowedUntrustedCertificateSession(certificateInfo);
                }
                isAllowed = true;
            }

            return isAllowed;
        }

        /// <summary>
        /// Printing from the window goes to the details panel's print request, which is not
        /// awaited.
        /// </summary>
        protected override void OnPrint()
        {
            MailDetailsViewModel.PrintInteractionRequest.RaiseAsync().Forget(logger);
        }

        public override ICommand NewItemCommand { get; }
        public override ICommand NewFolderCommand { get; }

        /// <summary>
        /// Shared by the selection binding, LoadSearch, LoadMailAccountItem and
        /// OpenFolderAndSelectMessageExecuted.
        /// </summary>
        private readonly MessageLoadLock messageLoadLock = new MessageLoadLock();

        /// <summary>
        /// A single boolean, not a thread lock and not a counter. Lock sets it, and disposing the
        /// returned object clears it, so it is used in using blocks around selection writes.
        /// </summary>
        private class MessageLoadLock
        {
            public bool Locked { get; private set; }
            public IDisposable Lock()
            {
                Locked = true;
                return new DisposableAction(() => Locked = false);
            }
        }

        /// <summary>
        /// Finds the mail account, then the message summary by the item's id, then the tree folder
        /// holding that message; if any lookup returns null it stops without a message. It selects
        /// the folder while holding the lock, then loads the folder's preferences with the message
        /// id and its thread id set as the first selection. This lets the list open with that
        /// message selected instead of doing a plain folder load.
        /// </summary>
        private void OpenFolderAndSelectMessageExecuted(AccountItem accountItem)
        {
            var account = this.mailApplication.GetAccount<IMailAccount>(accountItem.Account);
            if (account != null)
            {
                MailMessageSummary message = account.MailMessages.GetMessageSummary((ulong)accountItem.Id);
                if (message != null)
                {
                    MailAccountItemViewModel mailFolder = MailFoldersTreeViewModel.GetFolder(accountItem.Account, message.FolderId);
                    if (mailFolder != null)
                    {
                        using (messageLoadLock.Lock())
                        {
                            MailFoldersTreeViewModel.SelectedMailAccountItem = mailFolder;
                        }

                        var mailFolderTags = preferencesService.LoadPreferences(new AccountFolder(accountItem.Account, message.FolderId));
                        if (mailFolderTags != null)
                        {
                            mailFolderTags.InitialSelectedMessageId = (ulong)accountItem.Id;
                            // The thread id is taken from the account's thread service together
                            // with the message id taken from the account item.
                            mailFolderTags.InitialSelectedThreadId = (ulong)account.MailMessageThreadService.GetThreadId(message.Id);
                            MainLayoutMailListViewModel.Load(mailFolderTags);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This shell does not open a folder by account and id; callers always get
        /// NotSupportedException.
        /// </summary>
        public override void OpenFolder(Account account, ulong folderId)
        {
            throw new NotSupportedException();
        }
    }
}
