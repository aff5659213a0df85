/*
 * Drives the message list of a mail window. Selecting a folder saves the filter, sort and selected
 * message of the folder being left, loads the stored values for the new folder, and builds a new
 * ordered collection view through the injected data-source factory. User commands (read/unread,
 * flag, delete, archive, junk, inbox, send, reply, edit) act on the selection set or on the whole
 * view. Each one changes the local mailbox, often on a worker thread, and then asks the account's
 * command queue to push the change to the server. Sort, filter, search and date-change events lead
 * to RefreshDataSource, which rebuilds the view and keeps the current message selected. Most
 * commands read mailAccount, FolderId and CurrentFolder, so a folder must be selected first.
 */
namespace GalreRex.Mail.Wpf.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using GalreRex.Framework;
    using GalreRex.Framework.Wpf.Model;
    using GalreRex.Framework.Wpf.Prism;
    using GalreRex.Framework.Wpf.Prism.Dialogs;
    using GalreRex.Framework.Wpf.Prism.Errors;
    using GalreRex.Mail.Common.DataTransfer;
    using GalreRex.Mail.Common.Enums;
    using GalreRex.Mail.Common.Interfaces;
    using GalreRex.Mail.Core;
    using GalreRex.Mail.Core.Configuration;
    using GalreRex.Mail.Core.Enums;
    using GalreRex.Mail.Core.Extensions;
    using GalreRex.Mail.Storage;
    using GalreRex.Mail.Storage.Entities;
    using GalreRex.Mail.Wpf.Controls.TreeView;
    using GalreRex.Mail.Wpf.Core;
    using GalreRex.Mail.Wpf.Data;
    using GalreRex.Mail.Wpf.DataVirtualization;
    using GalreRex.Mail.Wpf.Enums;
    using GalreRex.Mail.Wpf.Extensions;
    using GalreRex.Mail.Wpf.Messages;
    using GalreRex.Mail.Wpf.Models;
    using GalreRex.Mail.Wpf.Utils;
    using GalreRex.Storage.Data;
    using GalreRex.Storage.Enums;

    using GalaSoft.MvvmLight.Command;

    using MiraLor.Localization;

    using Prism.Interactivity.InteractionRequest;

    using Folder = GalreRex.Mail.Storage.Entities.Folder;
    using IConfirmationDialogInteraction = GalreRex.Framework.Wpf.Prism.Dialogs.IConfirmationDialogInteraction;
    using MessageBoxResult = GalreRex.Framework.Wpf.Prism.MessageBoxResult;

    /// <summary>
    /// Cleanup must run to remove the search-command registration made in Loaded and the
    /// DateChanged subscription made in the constructor. The account events use weak handlers and
    /// need no removal.
    /// </summary>
    public class EmailListViewModel : ViewModelHandling, IBusyStateController, ILoadNotificatable
    {
        #region Fields

        private readonly IDispatcher dispatcher;

        private readonly IGlobalCommands globalCommands;

        private readonly IMailMessageSummaryViewModelComparerFactory comparerFactory;

        private readonly ILogger logger;

        /// <summary>
        /// Supplies the dialog titles and texts and the prefix that FolderName adds while a search
        /// is active.
        /// </summary>
        private ILocalization localization;

        private readonly IMessageBroker messageBroker;

        private readonly IUserSettings userSettings;

        /// <summary>
        /// Returns a disposable monitor for a named operation. It is used in using blocks, so the
        /// timed span ends when the block exits.
        /// </summary>
        private readonly Func<string, PerformanceMonitor> performanceMonitor;

        private readonly IApplication application;

        private readonly IMailPreferencesStorageService preferencesStorageService;

        private readonly IDateChangedNotifier dateChangedNotifier;

        /// <summary>
        /// Turns a list row into the full message view model handed to the mail viewer window in
        /// StartMailComposition.
        /// </summary>
        private readonly Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory;

        /// <summary>
        /// Takes the account, folder id, sort query, filter query, search options and core sort
        /// type, and returns the virtualized view. PopulateEmails calls it each time the list is
        /// rebuilt.
        /// </summary>
        private readonly Func<IMailAccount, int, IQuery<IMailMessageSummaryLight>, IQuery<IMailMessageSummaryLight>, SearchOptions, MailMessagesSortType, OrderedCollectionView<MailMessageSummaryViewModel>> dataSourceFactory;

        private Folder currentFolder;

        private FilterOptions filterOptions;

        private SearchOptions searchOptions;

        private string folderName;

        private bool isArchive;

        private bool isJunk;

        private bool isOutbox;

        /// <summary>
        /// The message that was last the only one selected. When the selection moves off it while
        /// it is still unread, OnSelectionChangedAsync marks it read. Deletes, archives, seen-flag
        /// changes, folder switches and account removal reset it to null, so it is not marked
        /// afterwards.
        /// </summary>
        private MailMessageSummaryViewModel lastOpenedEmail;

        /// <summary>
        /// UI sort choice. CreateSortOptions converts it to the core sort type, with special
        /// handling for the three flag-based values.
        /// </summary>
        private MessageSort mailMessagesSortType;

        private MailMessageSummaryViewModel selectedEmail;

        private IMailAccount mailAccount;

        private OrderedCollectionView<MailMessageSummaryViewModel> viewSource;

        private AccountItemViewModel selectedFolder;

        private MailFolderViewModel previousSelectedFolder;

        private bool forceFocus;

        private string searchText;

        /// <summary>
        /// Current multi-selection. The view replaces it as a whole set; the property setter reacts
        /// to each replacement.
        /// </summary>
        private HashSet<MailMessageSummaryViewModel> selectedMailMessages = new HashSet<MailMessageSummaryViewModel>();

        private SortDirection sortDirection = SortDirection.Ascending;

        private string isSelected = "0";

        #endregion

        #region Constructors and Destructors

        public EmailListViewModel(
            IApplication application,
            IDispatcher dispatcher,
            ILogger logger,
            IMessageBroker messageBroker,
            IGlobalCommands globalCommands,
            ILocalization localization,
            IDateChangedNotifier dateChangedNotifier,
            IUserSettings userSettings,
            IExceptionHelper exceptionHelper,
            IMailMessageSummaryViewModelComparerFactory comparerFactory,
            Func<IMailAccount, int, IQuery<IMailMessageSummaryLight>, IQuery<IMailMessageSummaryLight>, SearchOptions, MailMessagesSortType, OrderedCollectionView<MailMessageSummaryViewModel>> dataSourceFactory,
            Func<string, PerformanceMonitor> performanceMonitor,
            IMailPreferencesStorageService preferencesStorageService,
            Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory)
            : base(exceptionHelper)
        {
            this.logger = logger;
            this.dispatcher = dispatcher;
            this.globalCommands = globalCommands;
            this.localization = localization;
            this.userSettings = userSettings;
            this.comparerFactory = comparerFactory;
            this.performanceMonitor = performanceMonitor;
            this.preferencesStorageService = preferencesStorageService;
            this.application = application;
            this.dataSourceFactory = dataSourceFactory;
            this.mailMessageViewModelFactory = mailMessageViewModelFactory;
            // The base class sends CurrentFolderMessage, MailSortTypeMessage and MailFilterMessage
            // through MessengerInstance, so it must point to the same broker.
            MessengerInstance = messageBroker;
            this.messageBroker = messageBroker;

            // Loads the settings before any command runs, because the permanent-delete path reads
            // SkipConfirmPermanentDeleteOfMessage from them.
            userSettings.Load();

            this.dateChangedNotifier = dateChangedNotifier;
            // When the date changes, the list is rebuilt through RefreshDataSource while the
            // selected message is kept.
            dateChangedNotifier.DateChanged += DateChangedNotifierOnDateChanged;

            // These predicates read SelectedMailMessages. They are checked again only when
            // RaiseCanExecuteChanged runs, which happens when a new selection set is assigned and
            // after seen-flag changes.
            this.MarkAsUnreadCommand = new RelayCommand(
                this.OnMarkAsUnreadAsync,
                () => SelectedMailMessages.Any(m => m.Unread == false));

            this.MarkAsReadCommand = new RelayCommand(
                this.OnMarkAsReadAsync,
                () => SelectedMailMessages.Any(m => m.Unread == true));

            this.ToggleReadCommand = new RelayCommand(this.OnToggleRead, () => SelectedMailMessages.Any());

            this.FlaggedChangedCommand = new RelayCommand<MailMessageSummaryViewModel>(
                this.OnFlaggedChanged,
                x => SelectedMailMessages.Any());

            // Delete and permanent delete are enabled when a row is passed in or, with no
            // argument, when a message is selected.
            this.MailMessageDeleteCommand = new RelayCommand<MailMessageSummaryViewModel>(
                OnMailMessageDeleted,
                OnMailMessageDeletedCanExecute);

            this.MailMessagePermanentDeleteCommand = new RelayCommand<MailMessageSummaryViewModel>(
                OnMailMessagePermanentDeleted,
                OnMailMessagePermanentDeletedCanExecute);

            this.MailMessageArchivedCommand = new RelayCommand<MailMessageSummaryViewModel>(
                OnMailMessageArchived,
                OnMailMessageArchiveCanExecute);

            this.MailMessageSendCommand = new RelayCommand<int?>(OnMailMessageSend, OnMailMessageSendCanExecute);

            // The CanExecute side ignores the message id argument and judges only SelectedEmail.
            // The Execute side uses the id when one is given.
            this.MailMessageReplyCommand = new RelayCommand<int?>(
                messageId => StartMailComposition(MailComposeType.Reply, messageId),
                (int? messageId) => this.StartMailCompositionCanExecute(MailComposeType.Reply));

            this.MailMessageReplyAllCommand = new RelayCommand<int?>(
                messageId => this.StartMailComposition(MailComposeType.ReplyAll, messageId),
                (int? messageId) => this.StartMailCompositionCanExecute(MailComposeType.ReplyAll));

            this.MailMessageForwardCommand = new RelayCommand<int?>(
                messageId => this.StartMailComposition(MailComposeType.Forward, messageId),
                (int? messageId) => this.StartMailCompositionCanExecute(MailComposeType.Forward));

            this.MailMessageEditCommand = new RelayCommand<int?>(
                messageId => this.StartMailComposition(MailComposeType.Edit, messageId),
                (int? messageId) => this.StartMailCompositionCanExecute(MailComposeType.Edit));
            
            // Junk and inbox moves take no argument and always act on SelectedMailMessages.
            this.MailMessageMoveToJunkCommand = new RelayCommand(OnMoveToJunk, OnMoveToJunkCanExecute);
            this.MailMessageMoveToInboxCommand = new RelayCommand(OnMoveToInbox, OnMoveToInboxCanExecute);

            // These three depend on ViewSource and its count. Their CanExecute is raised
            // explicitly after a folder change and after account removal, not by the shared
            // RaiseCanExecuteChanged.
            this.MailMessageDeleteAllCommand = new RelayCommand(
                OnMailMessageDeleteAll,
                () => this.ViewSource != null && this.ViewSource.Count > 0);

            this.MailMessageArchiveAllCommand = new RelayCommand(
                OnMailMessageArchiveAll,
                () => this.ViewSource != null && this.ViewSource.Count > 0 && !this.IsOutbox);

            this.MailMessageMarkReadAllCommand = new RelayCommand(
                OnMailMessageMarkReadAll,
                () => this.ViewSource != null && this.ViewSource.Count > 0 && !this.IsOutbox);

            // The sort, filter, direction and search commands have no CanExecute predicate, so
            // they are always enabled.
            this.SortByCommand = new RelayCommand<MessageSortParams>(this.OnSortByCommand);
            this.FilterCommand = new RelayCommand<MessageFilterParams>(this.OnFilter);
            this.ChangeSortDirectionCommand = new RelayCommand<SortDirection?>(this.OnSortDirectionChanged);
            this.SearchCommand = new RelayCommand<string>(OnSearch);
            // Interaction request objects that the view binds to. Calling ShowDialog or Show on
            // them opens the window, and the callbacks return the results here.
            this.ConfirmationPermanentDeleteInteraction = new ConfirmationDialogInteraction();
            this.NotificationDialogInteraction = new NotificationDialogInteraction();
            this.OpenMailViewerWindowInteraction = new OpenMailViewerWindowInteraction();
            this.OpenComposeEmailWindowInteraction = new OpenComposeEmailWindowInteraction();

            // Weak subscriptions, so the application object does not keep this view model alive.
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountRemoved), MailApplication_AccountRemoved);
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountRemoving), MailApplication_AccountRemoving);
        }

        /// <summary>
        /// Runs before an account goes away. If the list is showing that account, it disposes and
        /// clears the view and clears the folder label. It also forgets lastOpenedEmail so a later
        /// selection change does not try to mark a message of the removed account read.
        /// </summary>
        private void MailApplication_AccountRemoving(object sender, AccountEventArgs e)
        {
            if (mailAccount == application.GetMailAccount(e.Account))
            {
                this.ViewSource?.Dispose();
                this.ViewSource = null;
                FolderName = null;
                lastOpenedEmail = null;
                // The three "all" commands check ViewSource, which is now null, so their buttons
                // must be told to re-evaluate.
                MailMessageDeleteAllCommand.RaiseCanExecuteChanged();
                MailMessageArchiveAllCommand.RaiseCanExecuteChanged();
                MailMessageMarkReadAllCommand.RaiseCanExecuteChanged();
            }
        }

        private void MailApplication_AccountRemoved(object sender, AccountEventArgs e)
        {
        }

        #endregion

        #region Public Events

        public event ChangeItemSelectionEventHandler ChangeItemSelection;

        #endregion

        #region Delegates

        public delegate void ChangeItemSelectionEventHandler(int index);

        #endregion

        #region Properties

        /// <summary>
        /// Id of the selected folder. It stays 0 until a folder is selected, and the preference
        /// save and load methods treat a value of 0 or less as "no folder, nothing to save or
        /// load".
        /// </summary>
        private int FolderId { get; set; }

        public IConfirmationDialogInteraction ConfirmationPermanentDeleteInteraction { get; }

        public RelayCommand MarkAsUnreadCommand { get; set; }

        public RelayCommand MarkAsReadCommand { get; set; }

        public RelayCommand ToggleReadCommand { get; set; }

        public RelayCommand<MailMessageSummaryViewModel> MailMessageDeleteCommand { get; set; }

        public RelayCommand<MailMessageSummaryViewModel> MailMessagePermanentDeleteCommand { get; set; }

        public RelayCommand<MailMessageSummaryViewModel> MailMessageArchivedCommand { get; set; }

        public RelayCommand MailMessageDeleteAllCommand { get; set; }

        public RelayCommand MailMessageArchiveAllCommand { get; set; }
        
        public RelayCommand MailMessageMarkReadAllCommand { get; set; }

        public RelayCommand<MailMessageSummaryViewModel> FlaggedChangedCommand { get; set; }
        
        public RelayCommand<int?> MailMessageSendCommand { get; set; }

        public RelayCommand<int?> MailMessageReplyCommand { get; set; }

        public RelayCommand<int?> MailMessageReplyAllCommand { get; set; }

        public RelayCommand<int?> MailMessageForwardCommand { get; set; }

        public RelayCommand<int?> MailMessageEditCommand { get; set; }

        public RelayCommand MailMessageMoveToJunkCommand { get; set; }
        
        public RelayCommand MailMessageMoveToInboxCommand { get; set; }

        public RelayCommand<MessageSortParams> SortByCommand { get; set; }
        public RelayCommand<MessageFilterParams> FilterCommand { get; set; }
        public RelayCommand<SortDirection?> ChangeSortDirectionCommand { get; set; }
        public RelayCommand<string> SearchCommand { get; set; }

        public INotificationDialogInteraction NotificationDialogInteraction { get; }

        public IOpenMailViewerWindowInteraction OpenMailViewerWindowInteraction { get; }

        public IOpenComposeEmailWindowInteraction OpenComposeEmailWindowInteraction { get; private set; }

        /// <summary>
        /// IsOutbox disables archive, archive-all, mark-read-all, junk, inbox and reply-type
        /// commands. It also routes delete to permanent deletion.
        /// </summary>
        public bool IsOutbox
        {
            get => this.isOutbox;

            set
            {
                if (value != this.isOutbox)
                {
                    this.isOutbox = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public Folder CurrentFolder
        {
            get => this.currentFolder;

            // A root folder gets no label (null), while a missing folder gets an empty string. The
            // new value, including null, is broadcast to other view models.
            private set
            {
                if (this.currentFolder != value)
                {
                    this.currentFolder = value;
                    this.RaisePropertyChanged();

                    if (this.currentFolder != null)
                    {
                        this.FolderName = currentFolder.IsRoot ? null : currentFolder.Name;
                    }
                    else
                    {
                        FolderName = string.Empty;
                    }

                    MessengerInstance.Send(new CurrentFolderMessage(value));
                }
            }
        }

        public bool IsArchive
        {
            get => this.isArchive;
            set
            {
                if (this.isArchive != value)
                {
                    this.isArchive = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public bool IsJunk
        {
            get => this.isJunk;
            set
            {
                if (this.isJunk != value)
                {
                    this.isJunk = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// The setter reacts only when a different set instance is assigned; changing the existing
        /// set in place triggers nothing.
        /// </summary>
        public HashSet<MailMessageSummaryViewModel> SelectedMailMessages
        {
            get => this.selectedMailMessages;

            set
            {
                if (this.selectedMailMessages != value)
                {
                    this.selectedMailMessages = value;
                    this.selectedMailMessages.ToList();
                    // SelectedEmail becomes the first item in the set's enumeration order. It is
                    // updated before OnSelectionChangedAsync, which compares it with
                    // lastOpenedEmail and then stores it.
                    this.SelectedEmail = selectedMailMessages?.FirstOrDefault();
                    // Fire-and-forget: any mark-as-read server call finishes after the setter has
                    // returned.
                    this.OnSelectionChangedAsync();
                    this.RaisePropertyChanged();
                    this.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// While no search text is set, the getter returns the stored name unchanged, so "Inbox"
        /// gives "Inbox". With search text "abc", it returns the localized OSM_SearchingIn text, a
        /// space, and "Inbox". A null or empty name is returned as it is, with no prefix.
        /// </summary>
        public string FolderName
        {
            get => !string.IsNullOrEmpty(this.folderName)
                ? (string.IsNullOrEmpty(SearchOptions.SearchText)
                  ? string.Empty
                  : this.localization.Localize("OSM_SearchingIn") + " ") + this.folderName
                : this.folderName;

            set
            {
                if (this.folderName != value)
                {
                    this.folderName = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public MailMessageSummaryViewModel SelectedEmail
        {
            get => this.selectedEmail;

            set
            {
                if (value != this.selectedEmail)
                {
                    this.selectedEmail = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// The setter raises a change on every assignment and does not dispose the old view.
        /// Callers dispose it before replacing it.
        /// </summary>
        public OrderedCollectionView<MailMessageSummaryViewModel> ViewSource
        {
            get => this.viewSource;

            set
            {
                this.viewSource = value;
                this.RaisePropertyChanged();
            }
        }

        public SortDirection SortDirection
        {
            get => this.sortDirection;

            private set
            {
                if (this.sortDirection != value)
                {
                    this.sortDirection = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// A change broadcasts MailSortTypeMessage but does not reload the list. Callers follow it
        /// with RefreshDataSource or PopulateEmails.
        /// </summary>
        public MessageSort MailMessagesSortType
        {
            get => this.mailMessagesSortType;

            set
            {
                if (this.mailMessagesSortType != value)
                {
                    this.mailMessagesSortType = value;
                    RaisePropertyChanged(() => MailMessagesSortType);

                    MessengerInstance.Send(new MailSortTypeMessage(value));
                }
            }
        }

        /// <summary>
        /// Created lazily with defaults. OnFilter changes Columns in place without going through
        /// the setter, so it raises the change notification itself.
        /// </summary>
        public FilterOptions FilterOptions
        {
            get => this.filterOptions ?? (this.filterOptions = this.GetDefaultFilterOptions());
            set
            {
                this.filterOptions = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// ApplyMailPreferencesForFolder replaces this on every folder switch, so search text does
        /// not carry over to the data query of a newly selected folder.
        /// </summary>
        public SearchOptions SearchOptions
        {
            get => this.searchOptions ?? (this.searchOptions = this.GetDefaultSearchOptions());
            set
            {
                this.searchOptions = value;
                this.RaisePropertyChanged();
            }
        }

        public IBusySwitch BusySwitch { get; set; }

        public string IsSelected
        {
            get => this.isSelected;
            set
            {
                if (value != this.isSelected)
                {
                    this.isSelected = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Adds SearchCommand to the application-wide search command so global searches reach this
        /// list. Cleanup removes it again.
        /// </summary>
        public void Loaded()
        {
            this.globalCommands.Search.RegisterCommand(this.SearchCommand);
        }

        private void DateChangedNotifierOnDateChanged()
        {
            this.RefreshDataSource();
        }

        /// <summary>
        /// flagAll makes ModifySeenFlag act on every row of the current view instead of the
        /// selection.
        /// </summary>
        private async void OnMailMessageMarkReadAll()
        {
            await this.ModifySeenFlag(FlagOperation.Add, true);
        }

        /// <summary>
        /// The guard repeats the CanExecute conditions and adds !IsArchive, so archiving everything
        /// from the archive folder does nothing.
        /// </summary>
        private async void OnMailMessageArchiveAll()
        {
            if (this.viewSource.Count > 0 && !this.IsArchive && !this.IsOutbox)
            {
                // The ids are copied into a list on the calling thread, so the worker task uses a
                // fixed snapshot rather than the live view.
                List<int> messageIds = viewSource.Select(x => x.Id).ToList();

                await Task.Run(() => mailAccount.MoveMessagesToArchive(FolderId, messageIds));

                // After the local move, the folder's queued commands are sent to the server.
                // Failures go to HandleServerOperationException under the given operation name.
                await this.ExceptionHelper.HandleExceptionsWithActionAsync(
                    async () => await mailAccount.Commands.ExecuteFolderCommandsAsync(FolderId),
                    HandleServerOperationException,
                    "ExecuteFolderCommands");
            }
        }

        /// <summary>
        /// In trash or outbox, deleting is permanent and needs confirmation; elsewhere the messages
        /// are moved to trash. CurrentFolder must be set before this runs.
        /// </summary>
        private async void OnMailMessageDeleteAll()
        {
            if (CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Trash) || IsOutbox)
            {
                ShowPermanentDeleteConfirmation(null, true);
            }
            else
            {
                await DeleteMailMessages(null, false, true);
            }
        }

        /// <summary>
        /// If any selected message is unread, all selected messages are marked read; only when none
        /// is unread are they all marked unread. For example, with three selected and one unread,
        /// all three become read.
        /// </summary>
        private void OnToggleRead()
        {
            try
            {
                bool hasUnread = this.SelectedMailMessages.Any(m => m.Unread);
                if (hasUnread)
                {
                    OnMarkAsReadAsync();
                }
                else
                {
                    OnMarkAsUnreadAsync();
                }
            }
            catch (Exception exc)
            {
                logger.LogException(exc);
            }
        }

        /// <summary>
        /// With no argument, the check falls back to the selected message. Archiving is not offered
        /// inside the archive or outbox folder.
        /// </summary>
        private bool OnMailMessageArchiveCanExecute(MailMessageSummaryViewModel vm)
        {
            vm = vm ?? SelectedEmail;

            return vm != null && !IsArchive && !IsOutbox;
        }

        private bool OnMailMessageDeletedCanExecute(MailMessageSummaryViewModel vm)
        {
            if (vm != null)
            {
                return true;
            }

            return this.SelectedEmail != null;
        }

        private bool OnMailMessagePermanentDeletedCanExecute(MailMessageSummaryViewModel vm)
        {
            if (vm != null)
            {
                return true;
            }

            return this.SelectedEmail != null;
        }

        private void OnMailMessagePermanentDeleted(MailMessageSummaryViewModel vm)
        {
            ShowPermanentDeleteConfirmation(vm);
        }

        /// <summary>
        /// When the user has chosen to skip confirmation, the delete runs at once. Otherwise the
        /// delete continues in the dialog callback, carrying vm and deleteAll along.
        /// </summary>
        private async void ShowPermanentDeleteConfirmation(MailMessageSummaryViewModel vm, bool deleteAll = false)
        {
            DialogConfirmation dialogConfirmation = new DialogConfirmation()
            {
                Title = localization.Localize("OSM_ConfirmPermanentDeleteTitle"),
                Content = localization.Localize("OSM_ConfirmPermanentDeleteMessage")
            };

            if (userSettings.SkipConfirmPermanentDeleteOfMessage)
            {
                await DeleteMailMessages(vm, true, deleteAll);
            }
            else
            {
                ConfirmationPermanentDeleteInteraction.ShowDialog(dialogConfirmation, (DialogConfirmation c) => OnPermanentDeleteDialogClosed(c, vm, deleteAll));
            }
        }

        /// <summary>
        /// Either "don't ask again" answer saves the skip setting. Messages are deleted only for OK
        /// or YesDontAskAgain. So NoDontAskAgain deletes nothing now, but the next permanent delete
        /// runs without a dialog.
        /// </summary>
        private async void OnPermanentDeleteDialogClosed(DialogConfirmation dialogConfirmation, MailMessageSummaryViewModel vm, bool deleteAll = false)
        {
            if (dialogConfirmation.ConfirmResult == MessageBoxResult.YesDontAskAgain || dialogConfirmation.ConfirmResult == MessageBoxResult.NoDontAskAgain)
            {
                this.userSettings.SkipConfirmPermanentDeleteOfMessage = true;
                userSettings.Save();
            }

            if (dialogConfirmation.ConfirmResult == MessageBoxResult.OK || dialogConfirmation.ConfirmResult == MessageBoxResult.YesDontAskAgain)
            {
                await DeleteMailMessages(vm, true, deleteAll);
            }
        }
        /// <summary>
        /// The text goes into SearchOptions, which the data-source factory receives, and into
        /// SearchText for binding. FolderName is raised afterwards because its getter depends on
        /// SearchOptions.SearchText.
        /// </summary>
        private void OnSearch(string searchString)
        {
            this.SearchOptions.SearchText = searchString;

            this.SearchText = searchString;

            this.RefreshDataSource();

            this.RaisePropertyChanged(nameof(this.FolderName));
        }

        /// <summary>
        /// Clicking the current sort column reverses the direction when CanReverse allows it and
        /// otherwise does nothing, with no refresh. A new column takes its own default direction.
        /// Example: sorted by DateReceived, clicking DateReceived flips the direction, while
        /// clicking From switches to From with From's DefaultDirection.
        /// </summary>
        private void OnSortByCommand(MessageSortParams sortParams)
        {
            if (this.MailMessagesSortType == sortParams.SortType)
            {
                if (sortParams.CanReverse)
                {
                    this.SwitchSortDirection();
                }
                else
                {
                    return;
                }
            }
            else
            {
                this.MailMessagesSortType = sortParams.SortType;
                this.SortDirection = sortParams.DefaultDirection;
            }

            this.ForceFocus = true;

            this.RefreshDataSource();
        }

        /// <summary>
        /// All clears the column filter, Flagged and Unread set it, and any other value leaves
        /// Columns unchanged. In every case the filter is broadcast and the list is rebuilt.
        /// </summary>
        private void OnFilter(MessageFilterParams filterParams)
        {
            if (filterParams.Filter == MessageFilter.All)
            {
                FilterOptions.Columns = null;
            }
            if (filterParams.Filter == MessageFilter.Flagged)
            {
                FilterOptions.Columns = FilterColumns.Flagged;
            }
            if (filterParams.Filter == MessageFilter.Unread)
            {
                FilterOptions.Columns = FilterColumns.Unread;
            }

            this.RaisePropertyChanged(nameof(this.FilterOptions));
        
            MessengerInstance.Send(new MailFilterMessage(filterParams.Filter));

            this.ForceFocus = true;

            this.RefreshDataSource();
        }

        /// <summary>
        /// Any direction other than Descending becomes Descending.
        /// </summary>
        private void SwitchSortDirection()
        {
            this.SortDirection = this.SortDirection == SortDirection.Descending
                ? SortDirection.Ascending
                : SortDirection.Descending;
        }

        /// <summary>
        /// A null argument toggles the direction. An explicit value equal to the current one causes
        /// no refresh; a different value is applied and the list is rebuilt.
        /// </summary>
        private void OnSortDirectionChanged(SortDirection? direction)
        {
            var changedDirection = true;

            if (direction != null)
            {
                if (this.SortDirection != direction)
                {
                    this.SortDirection = (SortDirection)direction;
                }
                else
                {
                    changedDirection = false;
                }
            }
            else
            {
                this.SwitchSortDirection();
            }

            if (changedDirection)
            {
                this.ForceFocus = true;

                this.RefreshDataSource();
            }
        }
               
        /// <summary>
        /// Without an id, the selected message is used, and the row must be present in ViewSource.
        /// Because &amp;&amp; binds tighter than ||, reply, reply-all and forward always open the
        /// compose window, while edit opens it only for drafts. Edit on a non-draft marks the
        /// selection read and opens the viewer instead.
        /// </summary>
        private async void StartMailComposition(
            MailComposeType mailComposeType,
            int? messageId)
        {
            try
            {
                var message = messageId ?? SelectedEmail.Id;
                MailMessageSummaryViewModel viewModel = ViewSource.FirstOrDefault(x => x.Id == message);

                if (mailComposeType == MailComposeType.Reply || mailComposeType == MailComposeType.ReplyAll || mailComposeType == MailComposeType.Forward 
                    || mailComposeType == MailComposeType.Edit && viewModel.CombinedFlags.HasFlag(MailMessageFlags.Draft))
                {
                    OpenComposeEmailWindowInteraction.ShowComposeWindowFollowUpMail(new ComposeFollowUpMailNotification
                    {
                        MailComposeType = mailComposeType,
                        MessageId = message,
                        MailAccount = mailAccount,
                        SourceAccount = mailAccount.Account
                    }, async (followUpMailNotification) =>
                    {
                        // A positive result marks the current selection read through
                        // ModifySeenFlag, not the message identified by the id. Any other result
                        // shows the cannot-reply notice.
                        if (followUpMailNotification.Result == true)
                        {
                            await this.ModifySeenFlag(FlagOperation.Add);
                        }
                        else
                        {
                            Notification notification = new Notification { Title = localization.Localize("OSM_CannotReplyCaption"), Content = localization.Localize("OSM_CannotReplyMesssage") };

                            NotificationDialogInteraction.ShowDialog(notification);
                        }
                    });
                }
                else
                {
                    await this.ModifySeenFlag(FlagOperation.Add);

                    OpenMailViewerWindowInteraction.ShowMailViewerWindow(
                        new OpenMailViewerWindowNotification
                        {
                            MailViewContext = new MailViewContext
                            {
                                SourceAccount = viewModel.MailAccount.Account,
                                MailMessage = mailMessageViewModelFactory(viewModel),
                                SearchOptions = viewModel.SearchOptions
                            }
                        });
                }
            }
            catch (Exception exc)
            {
                logger.LogException(exc);
            }
        }

        /// <summary>
        /// Only SelectedEmail matters here. Outside the outbox, reply, reply-all and forward need a
        /// non-draft, and edit is allowed for any message; inside the outbox only edit is allowed.
        /// Example: a selected draft enables Edit and disables Reply.
        /// </summary>
        private bool StartMailCompositionCanExecute(MailComposeType mailComposeType)
        {
            if (ViewSource == null)
            {
                return false;
            }

            var isEnabled = false;
            var messageId = SelectedEmail?.Id;
            MailMessageSummaryViewModel viewModel = messageId != null ? ViewSource.FirstOrDefault(x => x.Id == messageId.Value) : null;

            if (viewModel != null)
            {
                if (!this.IsOutbox)
                {
                    if ((mailComposeType == MailComposeType.Reply || mailComposeType == MailComposeType.ReplyAll
                         || mailComposeType == MailComposeType.Forward) && !viewModel.CombinedFlags.HasFlag(MailMessageFlags.Draft))
                    {
                        isEnabled = true;
                    }
                    else if (mailComposeType == MailComposeType.Edit)
                    {
                        isEnabled = true;
                    }
                }
                else
                {
                    if (mailComposeType == MailComposeType.Edit)
                    {
                        isEnabled = true;
                    }
                }
            }

            return isEnabled;
        }

        /// <summary>
        /// If the folder is already junk, the move is skipped, but the dependent commands are still
        /// sent to the server.
        /// </summary>
        private async void OnMoveToJunk()
        {
            var count = SelectedMailMessages.Count;

            if (count > 0)
            {
                if (!CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Junk))
                {
                    var messageIds = SelectedMailMessages.Select(x => x.Id).ToList();

                    await Task.Run(() => mailAccount.MoveMessagesToJunk(FolderId, messageIds));
                }

                await this.ExceptionHelper.HandleExceptionsWithActionAsync(async () =>
                    await this.mailAccount.Commands.ExecuteDependentCommandsAsync(default(CancellationToken), false),
                    HandleServerOperationException,
                    "ExecuteDependentCommandsAfterMoveToJunk");
            }
        }

        /// <summary>
        /// Needs a selection and a folder that is neither junk nor outbox.
        /// </summary>
        private bool OnMoveToJunkCanExecute()
        {
            return !IsJunk && !IsOutbox && SelectedMailMessages.Count > 0;
        }

        /// <summary>
        /// Same pattern as OnMoveToJunk: the move is skipped when the folder is already the inbox,
        /// and queued commands are executed afterwards.
        /// </summary>
        private async void OnMoveToInbox()
        {
            var count = SelectedMailMessages.Count;

            if (count > 0)
            {
                if (!CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Inbox))
                {
                    var messageIds = SelectedMailMessages.Select(x => x.Id).ToList();

                    await Task.Run(() => mailAccount.MoveMessagesToInbox(FolderId, messageIds));
                }

                await this.ExceptionHelper.HandleExceptionsWithActionAsync(async () =>
                        await this.mailAccount.Commands.ExecuteDependentCommandsAsync(default(CancellationToken), false),
                        HandleServerOperationException,
                        "ExecuteDependentCommandsAfterMoveToInbox");
            }
        }

        /// <summary>
        /// Judges only the folder, not the selection. With nothing selected, the action itself
        /// returns without doing anything.
        /// </summary>
        private bool OnMoveToInboxCanExecute()
        {
            bool result = false;

            if (CurrentFolder != null && !CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Inbox) && !IsOutbox)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Trash and outbox deletions go through the permanent-delete confirmation; other folders
        /// move the message to trash.
        /// </summary>
        private async void OnMailMessageDeleted(MailMessageSummaryViewModel mailMessage)
        {
            if (CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Trash) || IsOutbox)
            {
                ShowPermanentDeleteConfirmation(mailMessage);
            }
            else
            {
                await DeleteMailMessages(mailMessage, false);
            }            
        }

        /// <summary>
        /// Which ids are deleted: delete-all takes every row of the view. A null row, or a
        /// selection of more than one, takes the whole selection. Otherwise only the passed row is
        /// used. Example: deleting row A while B and C are selected removes B and C; deleting A
        /// while only B is selected removes A.
        /// </summary>
        private async Task DeleteMailMessages(MailMessageSummaryViewModel mailMessage, bool isPermanent, bool isDeleteAll = false)
        {
            List<int> messageIds;
            
            if (isDeleteAll)
            {
                messageIds = ViewSource.Select(x => x.Id).ToList();
            }
            else
            {
                IEnumerable<MailMessageSummaryViewModel> messages = mailMessage == null || SelectedMailMessages.Count > 1
                    ? SelectedMailMessages.ToList()
                    : new List<MailMessageSummaryViewModel> { mailMessage };

                messageIds = messages.Select(m => m.Id).ToList();
            }

            if (messageIds.Count > 0)
            {
                // A single deletion clears lastOpenedEmail, so the next selection change does not
                // try to mark the removed message read.
                if (messageIds.Count == 1)
                {
                    lastOpenedEmail = null;
                }

                // A non-permanent delete outside trash moves the messages to trash on a worker
                // thread. A permanent delete, or any delete inside trash, only marks them deleted
                // locally. Either way, SyncClientToServerAsync then pushes the change.
                if (!isPermanent && !CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Trash))
                {
                    await Task.Run(() => mailAccount.MoveMessagesToTrash(FolderId, messageIds));
                }
                else
                {
                    this.mailAccount.MailMessages.MarkMessagesAsDeleted(messageIds, FolderId);
                }

                await this.ExceptionHelper.HandleExceptionsWithActionAsync(async () =>
                    await this.mailAccount.Commands.SyncClientToServerAsync(FolderId),
                    HandleServerOperationException,
                    "SyncClientToServer");
            }
        }

        /// <summary>
        /// Uses the same id-selection rule as DeleteMailMessages. In the archive folder the move is
        /// skipped, but the client-to-server sync still runs.
        /// </summary>
        private async void OnMailMessageArchived(MailMessageSummaryViewModel mailMessage)
        {
            IEnumerable<MailMessageSummaryViewModel> messages = mailMessage == null || SelectedMailMessages.Count > 1
                ? SelectedMailMessages.ToList()
                : new List<MailMessageSummaryViewModel> { mailMessage };
            

            if (messages.Count() > 0)
            {
                if (messages.Count() == 1)
                {
                    this.lastOpenedEmail = null;
                }

                if (!CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Archive))
                {
                    var messageIds = messages.Select(x => x.Id).ToList();

                    await Task.Run(() =>
                    {
                        this.mailAccount.MoveMessagesToArchive(FolderId, messageIds);
                    });
                }
                
                await this.ExceptionHelper.HandleExceptionsWithActionAsync(async () =>
                        await this.mailAccount.Commands.SyncClientToServerAsync(FolderId),
                    HandleServerOperationException,
                    "SyncClientToServer");
            }
        }

        /// <summary>
        /// With several selected, the reference message is the passed row, else the first flagged
        /// selected message, else the first selected. The target state is the opposite of the
        /// reference's flag. If the reference is not in the selection, nothing happens.
        /// </summary>
        private async void OnFlaggedChanged(MailMessageSummaryViewModel mailMessage)
        {
            if (this.SelectedMailMessages.Count > 1)
            {
                mailMessage = mailMessage ?? SelectedMailMessages.FirstOrDefault(x => x.Flagged) ?? SelectedMailMessages.FirstOrDefault();

                if (this.SelectedMailMessages.Contains(mailMessage))
                {
                    var newFlaggedState = mailMessage.Flagged;
                    // Grouping by the current flag means only one group actually differs from the
                    // target state. Example: A flagged, B unflagged, C flagged, with no argument.
                    // The reference is A, so the operation is Remove; A and C are cleared, and B's
                    // group yields an empty array, which ModifyMailMessageFlags skips.
                    var selectedMessages = this.SelectedMailMessages.GroupBy(m => m.Flagged);

                    foreach (var messages in selectedMessages)
                    {
                        FlagOperation operation = newFlaggedState ? FlagOperation.Remove : FlagOperation.Add;

                        var changedFlaggedMessages = messages
                            .Where(m => operation == FlagOperation.Add ? m.Flagged == false : m.Flagged == true)
                            .ToArray();

                        foreach (var mailItemSummaryViewModel in changedFlaggedMessages)
                        {
                            mailItemSummaryViewModel.Flagged = !messages.Key;
                        }

                        try
                        {
                            await ModifyMailMessageFlags(operation, changedFlaggedMessages, MailMessageFlags.Flagged);
                        }
                        catch (Exception ex)
                        {
                            logger.LogException(ex);
                        }
                    }
                }
            }
            else
            {
                // Single selection: the flag on the row is flipped first, and the server operation
                // follows its new value. An exception is only logged.
                mailMessage = mailMessage ?? this.SelectedEmail;

                if (mailMessage != null)
                {
                    mailMessage.Flagged = !mailMessage.Flagged;

                    try
                    {
                        await this.ModifyMailMessageFlags(
                            mailMessage.Flagged ? FlagOperation.Add : FlagOperation.Remove,
                            new[] { mailMessage },
                            MailMessageFlags.Flagged);
                    }
                    catch (Exception ex)
                    {
                        logger.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Works only in the outbox folder. It calls DeleteFailedOutboxMessage for the chosen
        /// message and then asks the account to send its outbox messages.
        /// </summary>
        private async void OnMailMessageSend(int? messageId)
        {
            var message = messageId ?? SelectedEmail?.Id;

            if (message.HasValue && CurrentFolder.FolderFlags.HasFlag(FolderFlags.Outbox))
            {
                this.mailAccount.MailMessages.DeleteFailedOutboxMessage(message.Value);

                await this.mailAccount.SendOutboxMessages();
            }
        }

        /// <summary>
        /// Enabled only in the outbox, and only for a message that the account reports as a failed
        /// outbox message.
        /// </summary>
        private bool OnMailMessageSendCanExecute(int? messageId)
        {
            var message = messageId ?? SelectedEmail?.Id;
            
            return message != null && this.CurrentFolder.FolderFlags.HasFlag(
                       FolderFlags.Outbox) && this.mailAccount.MailMessages.IsFailedOutboxMessage(message.Value);
        }

        /// <summary>
        /// The setter has no equality check, so assigning the same folder again saves preferences
        /// and reloads the list.
        /// </summary>
        public AccountItemViewModel SelectedFolder
        {
            get => this.selectedFolder;
            set
            {
                this.selectedFolder = value;
             
                this.OnSelectedFolderChanged(this.selectedFolder);
            }
        }

        /// <summary>
        /// The order matters. Preferences are saved while FolderId, mailAccount, filter, sort and
        /// SelectedEmail still describe the old folder. Only then are they overwritten, and the
        /// stored values are applied before the new view is built. A null folder still saves, but
        /// changes nothing else.
        /// </summary>
        private void OnSelectedFolderChanged(AccountItemViewModel selectedFolder)
        {
            using (this.performanceMonitor(nameof(this.OnSelectedFolderChanged)))
            {
                this.SaveMailPreferencesForFolder();

                if (selectedFolder != null)
                {
                    this.FolderId = selectedFolder.Id;

                    // The old folder is captured before CurrentFolder changes, because SetSortType
                    // compares the two folders' title views.
                    var oldFolder = this.CurrentFolder;
                    this.mailAccount = selectedFolder.MailAccount;
                    this.CurrentFolder = this.mailAccount.Folders.GetFolder(this.FolderId);

                    if (this.CurrentFolder != null)
                    {
                        this.IsArchive = this.CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Archive);
                        this.IsJunk = this.CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Junk);
                        this.IsOutbox = this.CurrentFolder.FolderFlags.HasFlag(FolderFlags.Outbox);

                        // When FolderId is positive, ApplyMailPreferencesForFolder below assigns
                        // both sort type and direction, so it replaces what SetSortType chose
                        // here.
                        this.SetSortType(oldFolder, this.CurrentFolder);
                    }
                    else
                    {
                        this.IsArchive = false;
                        this.IsJunk = false;
                        this.IsOutbox = false;
                    }

                    this.lastOpenedEmail = null;

                    int? selectedMessage;
                    this.ApplyMailPreferencesForFolder(out selectedMessage);

                    // The stored selected id is passed to the load, so the previously selected
                    // message is preselected when the folder is reopened.
                    this.PopulateEmails(this.mailAccount, this.FolderId, FilterOptions, selectedMessage);

                    this.MailMessageDeleteAllCommand.RaiseCanExecuteChanged();
                    this.MailMessageArchiveAllCommand.RaiseCanExecuteChanged();
                    this.MailMessageMarkReadAllCommand.RaiseCanExecuteChanged();

                    this.previousSelectedFolder = selectedFolder as MailFolderViewModel;
                }
            }
        }

        /// <summary>
        /// Writes the current filter, sort type, direction and selected id into the preferences
        /// object returned by the storage indexer for the account id and folder id.
        /// </summary>
        private void SaveMailPreferencesForFolder()
        {
            // Save the filter state
            if (this.FolderId > 0)
            {
                var mailPfrefs = this.preferencesStorageService[this.mailAccount.Account.Id, this.FolderId];
                mailPfrefs.Filter = this.FilterOptions;
                mailPfrefs.SortType = this.MailMessagesSortType;
                mailPfrefs.SortDirection = this.SortDirection;
                mailPfrefs.SelectedMailId = this.SelectedEmail?.Id;
            }
        }

        /// <summary>
        /// Filter: the stored one, else defaults. Search: always reset. Sort type: the stored one,
        /// else DateSent for drafts, sent items or outbox and DateReceived otherwise. Direction:
        /// the stored one, else Ascending. Selection: the stored id, if any.
        /// </summary>
        private void ApplyMailPreferencesForFolder(out int? selectedMessage)
        {
            selectedMessage = null;

            if (this.FolderId > 0)
            {
                var mailPfrefs = this.preferencesStorageService[this.mailAccount.Account.Id, this.FolderId];
                if (mailPfrefs.Filter != null)
                {
                    this.FilterOptions = mailPfrefs.Filter;
                }
                else
                {
                    this.FilterOptions = this.GetDefaultFilterOptions();
                }

                this.SearchOptions = this.GetDefaultSearchOptions();

                if (mailPfrefs.SortType != null)
                {
                    this.MailMessagesSortType = (MessageSort) mailPfrefs.SortType;
                }
                else
                {
                    this.MailMessagesSortType = CurrentFolder != null && (CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Drafts) || CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.SentItems)) || IsOutbox
                                ? MessageSort.DateSent
                                : MessageSort.DateReceived;
                }

                if (mailPfrefs.SortDirection != null)
                {
                    this.SortDirection = (SortDirection) mailPfrefs.SortDirection;
                }
                else
                {
                    SortDirection = SortDirection.Ascending;
                }

                if (mailPfrefs.SelectedMailId != null)
                {
                    selectedMessage = mailPfrefs.SelectedMailId;
                }
            }
            else
            {
                this.FilterOptions = this.GetDefaultFilterOptions();
            }
        }

        /// <summary>
        /// Keeps the meaning of the sort column when switching between folders that show the sender
        /// and folders that show the recipient. DateSent swaps with DateReceived and To swaps with
        /// From; other sorts stay as they are. Example: sorted by To in a recipient-titled folder,
        /// switching to a sender-titled folder sorts by From.
        /// </summary>
        private void SetSortType(Folder oldFolder, Folder newFolder)
        {
            // The caller only reaches this method with a non-null newFolder. When there was no
            // previous folder, the sort is chosen from the new folder's title view and reset to
            // Ascending.
            if (oldFolder == null || newFolder == null)
            {
                var newTitleOption = newFolder.CalculateTitleViewOptions();
                MailMessagesSortType = newTitleOption == TitleViewOption.Sender ? MessageSort.DateReceived : MessageSort.DateSent;
                SortDirection = SortDirection.Ascending;
                return;
            }

            TitleViewOption oldTitleOption = oldFolder.CalculateTitleViewOptions();
            TitleViewOption titleOption = newFolder.CalculateTitleViewOptions();

            if (oldTitleOption != titleOption)
            {
                if (titleOption == TitleViewOption.Sender)
                {
                    switch (MailMessagesSortType)
                    {
                        case MessageSort.DateSent:
                            MailMessagesSortType = MessageSort.DateReceived;
                            break;
                        case MessageSort.To:
                            MailMessagesSortType = MessageSort.From;
                            break;
                    }
                }
                else
                {
                    switch (MailMessagesSortType)
                    {
                        case MessageSort.DateReceived:
                            MailMessagesSortType = MessageSort.DateSent;
                            break;
                        case MessageSort.From:
                            MailMessagesSortType = MessageSort.To;
                            break;
                    }
                }
            }
        }

        private async void OnMarkAsUnreadAsync()
        {
            await this.ModifySeenFlag(FlagOperation.Remove);
        }

        private async void OnMarkAsReadAsync()
        {
            await this.ModifySeenFlag(FlagOperation.Add);
        }

        /// <summary>
        /// Add sets Unread to false and Remove sets it to true on the rows first, so the list
        /// updates before the server call. CanExecute is raised afterwards because the read and
        /// unread predicates depend on Unread. An empty list does nothing.
        /// </summary>
        private async Task ModifySeenFlag(FlagOperation operation, bool flagAll = false)
        {
            IList<MailMessageSummaryViewModel> messagesForRead;

            if (flagAll)
            {
                // Uses the live view itself rather than a copy; it can be assigned to IList here,
                // so it is enumerated in place.
                messagesForRead = this.viewSource;
            }
            else
            {
                messagesForRead = this.SelectedMailMessages.ToList();
            }

            if (messagesForRead.Any())
            {                
                foreach (var message in messagesForRead)
                {
                    message.Unread = operation == FlagOperation.Add ? false : true;
                }

                // Cleared so that the next selection change does not send a second Seen update for
                // a message handled here.
                this.lastOpenedEmail = null;

                await this.ModifyMailMessageFlags(operation, messagesForRead, MailMessageFlags.Seen);

                RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Messages are marked read when the user moves away from them, not when they are opened.
        /// The previous single selection is marked only if it is still unread, its stored summary
        /// still belongs to this folder, and a different message is now selected. Example: select
        /// unread A, then select B; A is marked read and B becomes lastOpenedEmail.
        /// </summary>
        private async void OnSelectionChangedAsync()
        {
            int selectedCount = SelectedMailMessages.Count();

            if (lastOpenedEmail != null && selectedCount == 1 && lastOpenedEmail.Unread)
            {
                var message = mailAccount.MailMessages.GetMessageSummary(this.lastOpenedEmail.Id);
                if (message != null && message.FolderId == this.FolderId && lastOpenedEmail.Id != this.SelectedEmail.Id)
                {
                    // mark last selected message as read.
                    this.lastOpenedEmail.Unread = false;
                    await this.ModifyMailMessageFlags(FlagOperation.Add, new List<MailMessageSummaryViewModel> { lastOpenedEmail }, MailMessageFlags.Seen);
                }
            }

            // A multi-selection leaves lastOpenedEmail unchanged, so it is only updated from
            // single selections, where SelectedEmail is the message actually opened.
            if (selectedCount == 1)
            {
                lastOpenedEmail = this.SelectedEmail;
            }
        }

        private async Task ModifyMailMessageFlags(
            FlagOperation op,
            IList<MailMessageSummaryViewModel> mailMessageSummaryViewModels,
            MailMessageFlags flags
            )
        {
            // An empty list returns before any logging or account call.
            var messageIds = mailMessageSummaryViewModels.Select(vm => vm.Id).ToArray();
            if (!messageIds.Any())
            {
                return;
            }

            logger.Log(LogType.Info, $"{nameof(ModifyMailMessageFlags)}: executing {op} operation for {flags} flags...");

            if (op == FlagOperation.Add)
            {
                await mailAccount.ModifyFlags(mailMessageSummaryViewModels, flags, op);
            }
            else
            {
                await mailAccount.ModifyFlags(mailMessageSummaryViewModels, flags, op);
            }
        }

        #endregion

        /// <summary>
        /// The old view is disposed first. The sort and filter are turned into queries, and the new
        /// view is assigned before loading so the list binds to it at once. The load runs inside a
        /// performance monitor and preselects the given message id.
        /// </summary>
        private async void PopulateEmails(IMailAccount mailAccount, int folderId, FilterOptions selectedFilterOptions, int? messageIdToPreselect = null)
        {
            this.ViewSource?.Dispose();

            var sortOptions = this.CreateSortOptions();
            var newViewSource = this.dataSourceFactory(mailAccount, folderId, sortOptions.ToQuery(), selectedFilterOptions.ToQuery(), this.SearchOptions, sortOptions.SortType);
            this.ViewSource = newViewSource;
            using (performanceMonitor("Mail list datasource load"))
            {
                await newViewSource.Load(new Common.DataTransfer.LoadOptions(messageIdToPreselect));
            }
        }

        /// <summary>
        /// Passes the current selection's id, so a re-sort, filter, search or date refresh keeps
        /// the same message selected.
        /// </summary>
        private void RefreshDataSource()
        {
            this.PopulateEmails(mailAccount, FolderId, FilterOptions, this.SelectedEmail?.Id);
        }

        /// <summary>
        /// The flag sorts become a MailMessageFlags sort carrying the flag bit as an extra
        /// argument; IsUnread sorts on the Seen bit. Other values are cast by their numeric value,
        /// so those MessageSort members must match the numbers of the core sort enum.
        /// </summary>
        private SortOptions CreateSortOptions()
        {
            SortOptions sortOptions;

            switch (this.MailMessagesSortType)
            {
                case MessageSort.IsDraft:
                    sortOptions = new SortOptions(Core.Enums.MailMessagesSortType.MailMessageFlags, this.SortDirection, (int)MailMessageFlags.Draft);
                    break;
                case MessageSort.IsFlagged:
                    sortOptions = new SortOptions(Core.Enums.MailMessagesSortType.MailMessageFlags, this.SortDirection, (int)MailMessageFlags.Flagged);
                    break;
                case MessageSort.IsUnread:
                    sortOptions = new SortOptions(Core.Enums.MailMessagesSortType.MailMessageFlags, this.SortDirection, (int)MailMessageFlags.Seen);
                    break;
                default:
                    sortOptions = new SortOptions((Core.Enums.MailMessagesSortType)this.MailMessagesSortType, this.SortDirection);
                    break;
            }

            return sortOptions;
        }

        /// <summary>
        /// Undoes the search-command registration and the date subscription before the base cleanup
        /// runs.
        /// </summary>
        public override void Cleanup()
        {
            this.globalCommands.Search.UnregisterCommand(this.SearchCommand);
            this.dateChangedNotifier.DateChanged -= DateChangedNotifierOnDateChanged;
            base.Cleanup();
        }

        /// <summary>
        /// Each call creates a new instance, so folders do not share the options object that
        /// OnFilter changes in place.
        /// </summary>
        private FilterOptions GetDefaultFilterOptions()
        {
            var filterOptions = new FilterOptions();

            return filterOptions;
        }

        private SearchOptions GetDefaultSearchOptions()
        {
            var searchOptions = new SearchOptions();

            return searchOptions;
        }

        /// <summary>
        /// Re-evaluates every selection-dependent command. Delete-all, archive-all and
        /// mark-read-all are raised separately where ViewSource changes.
        /// </summary>
        private void RaiseCanExecuteChanged()
        {
            MarkAsUnreadCommand.RaiseCanExecuteChanged();
            MarkAsReadCommand.RaiseCanExecuteChanged();
            FlaggedChangedCommand.RaiseCanExecuteChanged();
            ToggleReadCommand.RaiseCanExecuteChanged();
            MailMessageDeleteCommand.RaiseCanExecuteChanged();
            MailMessageArchivedCommand.RaiseCanExecuteChanged();
            MailMessageSendCommand.RaiseCanExecuteChanged();
            MailMessageReplyCommand.RaiseCanExecuteChanged();
            MailMessageReplyAllCommand.RaiseCanExecuteChanged();
            MailMessageForwardCommand.RaiseCanExecuteChanged();
            MailMessageEditCommand.RaiseCanExecuteChanged();
            MailMessageMoveToJunkCommand.RaiseCanExecuteChanged();
            MailMessageMoveToInboxCommand.RaiseCanExecuteChanged();
            SortByCommand.RaiseCanExecuteChanged();
            ChangeSortDirectionCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Set to true after sort, filter and direction changes, just before the list rebuilds. The
        /// setter raises a change only when the value differs.
        /// </summary>
        public bool ForceFocus {
            get => this.forceFocus;

            set
            {
                if (this.forceFocus != value)
                {
                    this.forceFocus = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                if (value != this.searchText)
                {
                    this.searchText = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Builds a snapshot of the account id, account type, message id, folder id and folder
        /// flags for each selected message, in the set's enumeration order.
        /// </summary>
        public IEnumerable<MailMessagesInfo> GetSelectedMessagesInfo()
        {
            var list = new List<MailMessagesInfo>();

            foreach (var message in SelectedMailMessages)
            {
                var messageInfo = new MailMessagesInfo()
                {
                    AccountId = message.MailAccount.Account.Id,
                    MailAccountType = message.MailAccount.MailAccountType,
                    MessageId = message.Id,
                    FolderId = message.FolderId,
                    FolderFlags = message.FolderFlags
                };

                list.Add(messageInfo);
            }

            return list;
        }
    }
}
