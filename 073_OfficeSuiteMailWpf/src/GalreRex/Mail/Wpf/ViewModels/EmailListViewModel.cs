/*
 * Backs the mail message list. Selecting a folder saves the old folder's sort, filter and
 * selection, loads the new folder's stored preferences, and builds a new OrderedCollectionView
 * through the injected factory, with a message preselected. Sort, filter, search and date changes
 * rebuild that view through RefreshDataSource and keep the current selection. Message commands act
 * on the selection or on the whole view. They change the local store, often on a worker thread,
 * and then push changes to the server through ExceptionHelper. The shared state that ties these
 * together is mailAccount, FolderId, CurrentFolder, ViewSource and lastOpenedEmail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalreRex.Controls.Wpf.Interactivity.InteractionRequest;
using GalreRex.Framework;
using GalreRex.Framework.Wpf.Prism;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using GalreRex.Framework.Wpf.Prism.Infrastructure;
using GalreRex.Mail.Common.DataTransfer;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Enums;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.Commands;
using GalreRex.Mail.Wpf.Controls.TreeView;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.DataVirtualization;
using GalreRex.Mail.Wpf.Data;
using GalreRex.Mail.Wpf.Enums;
using GalreRex.Mail.Wpf.Messages;
using GalreRex.Mail.Wpf.Models;
using GalreRex.Mail.Wpf.Views.EmailList;
using GalreRex.Organizer.Common;
using GalreRex.Organizer.Common.DataTransfer;
using GalreRex.Organizer.Common.Enums;
using GalreRex.Organizer.Common.Interfaces;
using GalreRex.Organizer.Common.Messages;
using GalreRex.Organizer.Core;
using GalreRex.Organizer.Core.Enums;
using GalreRex.Organizer.OAuth.Structures;
using GalreRex.Organizer.Storage.Entities;
using GalreRex.Organizer.Wpf.Core;
using GalreRex.Organizer.Wpf.Data;
using GalreRex.Organizer.Wpf.Enums;
using GalreRex.Organizer.Wpf.Extensions;
using GalreRex.Organizer.Wpf.Utils;
using GalreRex.Organizer.Wpf.ViewModels;
using GalreRex.Organizer.Wpf.Views.Dialogs;
using GalreRex.Storage.Data;
using GalreRex.Storage.Enums;
using NotificationDialogInteraction = GalreRex.Framework.Wpf.Prism.Dialogs.NotificationDialogInteraction;

namespace GalreRex.Mail.Wpf.ViewModels
{
	/// <summary>
	/// Loaded registers SearchCommand with the global search command and Cleanup unregisters it and
	/// the date handler, so the two must be called as a pair over the view model's life.
	/// </summary>
	public class EmailListViewModel : ViewModelHandling, IBusyStateController, ILoadNotificatable
	{
		private readonly IDispatcher dispatcher;
		private readonly IGlobalCommands globalCommands;
		private readonly IMailMessageSummaryViewModelComparerFactory comparerFactory;
		private readonly ILogger logger;
		private readonly MiraLor.Localization.ILocalization localization;
		private readonly IMessageBroker messageBroker;
		private readonly IUserSettings userSettings;
		/// <summary>
		/// Called with a label, it returns a disposable monitor that the code wraps in using blocks
		/// around the folder switch and the data source load.
		/// </summary>
		private readonly Func<string, PerformanceMonitor> performanceMonitor;
		private readonly IMailApplication application;
		private readonly IMailPreferencesStorageService preferencesStorageService;
		private readonly IDateChangedNotifier dateChangedNotifier;
		private readonly Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory;
		/// <summary>
		/// Builds a list view from the account, folder id, sort query, filter query, search options
		/// and sort type; PopulateEmails calls it once per rebuild and disposes the previous view
		/// first.
		/// </summary>
		private readonly Func<IMailAccount, int, IQuery<GalreRex.Mail.Storage.Entities.IMailMessageSummaryLight>, IQuery<GalreRex.Mail.Storage.Entities.IMailMessageSummaryLight>, SearchOptions, MailMessagesSortType, OrderedCollectionView<MailMessageSummaryViewModel>> dataSourceFactory;
		private Folder currentFolder;
		private FilterOptions filterOptions;
		private SearchOptions searchOptions;
		private string folderName;
		private bool isArchive;
		private bool isJunk;
		private bool isOutbox;
		/// <summary>
		/// The message that was selected alone most recently. OnSelectionChangedAsync marks it read
		/// once the selection moves to another single message. Deletes, archives, read changes,
		/// folder switches and account removal reset it to null, so that automatic marking does not
		/// run after those operations.
		/// </summary>
		private MailMessageSummaryViewModel lastOpenedEmail;
		private MessageSort mailMessagesSortType;
		/// <summary>
		/// Starts as an empty set so the CanExecute lambdas can call Any and Count before the view
		/// supplies a selection.
		/// </summary>
		private HashSet<MailMessageSummaryViewModel> selectedMailMessages = new HashSet<MailMessageSummaryViewModel>();
		private MailMessageSummaryViewModel selectedEmail;
		private IMailAccount mailAccount;
		private OrderedCollectionView<MailMessageSummaryViewModel> viewSource;
		private SortDirection sortDirection = SortDirection.Descending;
		private MailAccountItemViewModel selectedFolder;
		private MailFolderViewModel previousSelectedFolder;
		private bool forceFocus;
		private string searchText;

		/// <summary>
		/// Zero until a folder has been selected; preference saving and loading do nothing while it
		/// is not positive.
		/// </summary>
		private int FolderId { get; set; }

        /// <summary>
        /// Builds every command, points the messenger at the broker and subscribes to date and
        /// account events. The date subscription is a normal event handler removed in Cleanup; the
        /// account events go through WeakEventManager.
        /// </summary>
        public EmailListViewModel(
			IMailApplication application, 
			IDispatcher dispatcher,
			ILogger logger, 
			IMessageBroker messageBroker, 
			IGlobalCommands globalCommands,
			MiraLor.Localization.ILocalization localization,
			IDateChangedNotifier dateChangedNotifier,
			IUserSettings userSettings,
			IExceptionHelper exceptionHelper,
			IMailMessageSummaryViewModelComparerFactory comparerFactory,
			Func<IMailAccount, int, IQuery<Mail.Storage.Entities.IMailMessageSummaryLight>, IQuery<Mail.Storage.Entities.IMailMessageSummaryLight>, SearchOptions, MailMessagesSortType, OrderedCollectionView<MailMessageSummaryViewModel>> dataSourceFactory,
			Func<string, PerformanceMonitor> performanceMonitor,
			IMailPreferencesStorageService preferencesStorageService,
			Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory) : base(exceptionHelper)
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
			// The broker is cast to IMessenger, so the injected broker must implement it or
			// construction throws an InvalidCastException.
			this.MessengerInstance = (IMessenger)messageBroker;
			this.messageBroker = messageBroker;
			this.dateChangedNotifier = dateChangedNotifier;
			dateChangedNotifier.DateChanged += DateChangedNotifierOnDateChanged;

			// Mark-unread is enabled only when at least one selected message is read, and
			// mark-read only when at least one is unread; ModifySeenFlag re-raises these after
			// changing Unread.
			MarkAsUnreadCommand = new RelayCommand(OnMarkAsUnreadAsync, () => this.SelectedMailMessages.Any(m => !m.Unread));
			MarkAsReadCommand = new RelayCommand(OnMarkAsReadAsync, () => this.SelectedMailMessages.Any(m => m.Unread));
			ToggleReadCommand = new RelayCommand(OnToggleRead, () => this.SelectedMailMessages.Any());
			// CanExecute ignores the parameter and only requires a non-empty selection.
			FlaggedChangedCommand = new RelayCommand<MailMessageSummaryViewModel>(OnFlaggedChanged, x => SelectedMailMessages.Any());
			MailMessageDeleteCommand = new RelayCommand<MailMessageSummaryViewModel>(OnMailMessageDeleted, OnMailMessageDeletedCanExecute);
			MailMessagePermanentDeleteCommand = new RelayCommand<MailMessageSummaryViewModel>(OnMailMessagePermanentDeleted, OnMailMessagePermanentDeletedCanExecute);
			MailMessageArchivedCommand = new RelayCommand<MailMessageSummaryViewModel>(OnMailMessageArchived, OnMailMessageArchiveCanExecute);
			MailMessageSendCommand = new RelayCommand<int?>(OnMailMessageSend, OnMailMessageSendCanExecute);

			// All four compose commands share StartMailComposition; a null parameter means the
			// selected email, and CanExecute always judges SelectedEmail rather than the
			// parameter.
			MailMessageReplyCommand = new RelayCommand<int?>(messageId =>
			{
				StartMailComposition(MailComposeType.Reply, messageId);
			}, messageId => StartMailCompositionCanExecute(MailComposeType.Reply));

			MailMessageReplyAllCommand = new RelayCommand<int?>(messageId =>
			{
				StartMailComposition(MailComposeType.ReplyAll, messageId);
			}, messageId => StartMailCompositionCanExecute(MailComposeType.ReplyAll));

			MailMessageForwardCommand = new RelayCommand<int?>(messageId =>
			{
				StartMailComposition(MailComposeType.Forward, messageId);
			}, messageId => StartMailCompositionCanExecute(MailComposeType.Forward));

			MailMessageEditCommand = new RelayCommand<int?>(messageId =>
			{
				StartMailComposition(MailComposeType.Edit, messageId);
			}, messageId => StartMailCompositionCanExecute(MailComposeType.Edit));

			MailMessageMoveToJunkCommand = new RelayCommand(OnMoveToJunk, OnMoveToJunkCanExecute);
			MailMessageMoveToInboxCommand = new RelayCommand(OnMoveToInbox, OnMoveToInboxCanExecute);
			// The whole-list commands need a loaded, non-empty view; archive-all and mark-all-read
			// are also off in the outbox. These predicates are re-raised only on folder switch and
			// account removal.
			MailMessageDeleteAllCommand = new RelayCommand(OnMailMessageDeleteAll, () => this.ViewSource != null && this.ViewSource.Count > 0);
			MailMessageArchiveAllCommand = new RelayCommand(OnMailMessageArchiveAll, () => this.ViewSource != null && this.ViewSource.Count > 0 && !IsOutbox);
			MailMessageMarkReadAllCommand = new RelayCommand(OnMailMessageMarkReadAll, () => this.ViewSource != null && this.ViewSource.Count > 0 && !IsOutbox);

			SortByCommand = new RelayCommand<MessageSortParams>(OnSortByCommand);
			FilterCommand = new RelayCommand<MessageFilterParams>(OnFilter);
			ChangeSortDirectionCommand = new RelayCommand<SortDirection?>(OnSortDirectionChanged);
			SearchCommand = new RelayCommand<string>(OnSearch);

			this.ConfirmationPermanentDeleteInteraction = new ConfirmationDialogInteraction();
			this.NotificationDialogInteraction = new NotificationDialogInteraction();
			this.OpenMailViewerWindowInteraction = new OpenMailViewerWindowInteraction();
			this.OpenComposeEmailWindowInteraction = new OpenComposeEmailWindowInteraction();

			// WeakEventManager holds the handlers weakly, so the application object does not keep
			// this view model alive.
			System.Windows.WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountRemoved), MailApplication_AccountRemoved);
			System.Windows.WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountRemoving), MailApplication_AccountRemoving);
		}

        /// <summary>
        /// Runs before an account goes away. If it is the account whose folder is shown, the
        /// handler disposes and clears the view, folder name and lastOpenedEmail so nothing reads
        /// from the departing account, then re-raises the three whole-list commands whose
        /// predicates test ViewSource.
        /// </summary>
        private void MailApplication_AccountRemoving(object sender, AccountEventArgs e)
        {
			if (mailAccount == application.GetMailAccount(e.Account))
            {
				this.ViewSource?.Dispose();
				this.ViewSource = null;
				this.FolderName = null;
				this.lastOpenedEmail = null;

				this.MailMessageDeleteAllCommand.RaiseCanExecuteChanged();
				this.MailMessageArchiveAllCommand.RaiseCanExecuteChanged();
				this.MailMessageMarkReadAllCommand.RaiseCanExecuteChanged();
			}
		}

		private void MailApplication_AccountRemoved(object sender, AccountEventArgs e)
		{
		}

		/// <summary>
		/// Shown by ShowPermanentDeleteConfirmation; the dialog's result arrives in
		/// OnPermanentDeleteDialogClosed.
		/// </summary>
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


		/// <summary>
		/// Used by StartMailComposition to report a follow-up mail that could not be created.
		/// </summary>
		public INotificationDialogInteraction NotificationDialogInteraction { get; }
		public IOpenMailViewerWindowInteraction OpenMailViewerWindowInteraction { get; }
		public IOpenComposeEmailWindowInteraction OpenComposeEmailWindowInteraction { get; private set; }

		/// <summary>
		/// Set on each folder switch from the OutboxFolder flag; archive, junk, inbox, reply and
		/// whole-list commands consult it.
		/// </summary>
		public bool IsOutbox
		{
			get => isOutbox;
			set
			{
				if (value != isOutbox)
				{
					isOutbox = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Changes only on a new reference. It derives FolderName: a root folder gives null, no
		/// folder gives an empty string, any other folder gives its name. It then broadcasts a
		/// CurrentFolderMessage with the new folder.
		/// </summary>
		public Folder CurrentFolder
		{
			get => currentFolder;
			private set
			{
				if (!ReferenceEquals(currentFolder, value))
				{
					currentFolder = value;
					RaisePropertyChanged();

					if (currentFolder != null)
					{
						FolderName = currentFolder.IsRoot ? null : currentFolder.Name;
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
			get => isArchive;
			set
			{
				if (isArchive != value)
				{
					isArchive = value;
					RaisePropertyChanged();
				}
			}
		}

		public bool IsJunk
		{
			get => isJunk;
			set
			{
				if (isJunk != value)
				{
					isJunk = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Only assigning a different set object has an effect; changing the current set in place
		/// does not. On assignment SelectedEmail becomes whichever element the set enumerates
		/// first. OnSelectionChangedAsync is then started without being awaited, followed by the
		/// property change and re-evaluation of the selection-dependent commands.
		/// </summary>
		public HashSet<MailMessageSummaryViewModel> SelectedMailMessages
		{
			get => selectedMailMessages;
			set
			{
				if (!ReferenceEquals(selectedMailMessages, value))
				{
					selectedMailMessages = value;
					SelectedEmail = selectedMailMessages?.FirstOrDefault();
					OnSelectionChangedAsync();
					RaisePropertyChanged();
					RaiseCanExecuteChanged();
				}
			}
		}

		/// <summary>
		/// A null or empty name is returned unchanged. Otherwise the localized search prefix plus a
		/// space is placed in front while a search text is set. For example, "Inbox" with search
		/// "abc" reads as that prefix followed by " Inbox", and with no search simply "Inbox".
		/// </summary>
		public string FolderName
		{
			get
			{
				if (string.IsNullOrEmpty(folderName))
					return folderName;

				return (string.IsNullOrEmpty(SearchOptions.SearchText) ? string.Empty : localization.Localize("OSM_SearchingIn") + " ") + folderName;
			}
			set
			{
				if (folderName != value)
				{
					folderName = value;
					RaisePropertyChanged();
				}
			}
		}

		public MailMessageSummaryViewModel SelectedEmail
		{
			get => selectedEmail;
			set
			{
				if (value != selectedEmail)
				{
					selectedEmail = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Always raises a change and does not dispose the old value; PopulateEmails and
		/// MailApplication_AccountRemoving dispose the previous view before replacing it.
		/// </summary>
		public OrderedCollectionView<MailMessageSummaryViewModel> ViewSource
		{
			get => viewSource;
			set
			{
				viewSource = value;
				RaisePropertyChanged();
			}
		}

		public SortDirection SortDirection
		{
			get => sortDirection;
			private set
			{
				if (sortDirection != value)
				{
					sortDirection = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Every change, including those made by SetSortType and ApplyMailPreferencesForFolder,
		/// broadcasts a MailSortTypeMessage.
		/// </summary>
		public MessageSort MailMessagesSortType
		{
			get => mailMessagesSortType;
			set
			{
				if (mailMessagesSortType != value)
				{
					mailMessagesSortType = value;
					RaisePropertyChanged(() => MailMessagesSortType);
					MessengerInstance.Send(new MailSortTypeMessage(value));
				}
			}
		}

		/// <summary>
		/// Created lazily as a default instance. OnFilter mutates Columns in place, so it raises
		/// this property itself.
		/// </summary>
		public FilterOptions FilterOptions
		{
			get { return filterOptions ?? (filterOptions = GetDefaultFilterOptions()); }
			set
			{
				filterOptions = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Created lazily. Every folder switch with a positive FolderId replaces it with a fresh
		/// instance, so a search does not carry over to another folder.
		/// </summary>
		public SearchOptions SearchOptions
		{
			get { return searchOptions ?? (searchOptions = GetDefaultSearchOptions()); }
			set { searchOptions = value; RaisePropertyChanged(); }
		}

		public IBusySwitch BusySwitch { get; set; }

		private string isSelected = "0";
		public string IsSelected
		{
			get
			{
				return isSelected;
			}

			set
			{
				if (value != isSelected)
				{
					isSelected = value;
					RaisePropertyChanged();
				}
			}
		}



		/// <summary>
		/// Registration is undone in Cleanup; registering again without Cleanup would add
		/// SearchCommand a second time.
		/// </summary>
		public void Loaded()
		{
			globalCommands.Search.RegisterCommand(SearchCommand);
		}

        /// <summary>
        /// Rebuilds the list only when one is loaded; RefreshDataSource keeps the selected email.
        /// </summary>
        private void DateChangedNotifierOnDateChanged()
        {
            if (this.ViewSource != null)
                this.RefreshDataSource();
        }

		/// <summary>
		/// flagAll makes ModifySeenFlag act on every message in the view rather than the selection.
		/// </summary>
		private async void OnMailMessageMarkReadAll()
		{
			await ModifySeenFlag(FlagOperation.Read, true);
		}

        /// <summary>
        /// Does nothing in an archive or outbox folder or on an empty list. The ids are captured on
        /// the calling thread before Task.Run. The move runs off the UI thread, then the folder's
        /// pending commands run for FolderId, with errors passed to HandleServerOperationException.
        /// </summary>
        private async void OnMailMessageArchiveAll()
		{
			if (this.viewSource.Count > 0 && !IsArchive && !IsOutbox)
			{
				var messageIds = this.viewSource.Select(x => x.Id).ToList();
				await Task.Run(() =>
				{
					this.mailAccount.MoveMessagesToArchive(FolderId, messageIds);
				});

				await ExceptionHelper.HandleExceptionsWithActionAsync(async () =>
					await mailAccount.Commands.ExecuteFolderCommandsAsync(FolderId), 
					HandleServerOperationException, "ExecuteFolderCommands");
			}
		}

		/// <summary>
		/// In a folder carrying PendingDelete, or in the outbox, deleting is permanent and goes
		/// through the confirmation path; elsewhere every message in the view moves to trash.
		/// </summary>
		private async void OnMailMessageDeleteAll()
		{
			if (CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.PendingDelete) || IsOutbox)
			{
				ShowPermanentDeleteConfirmation(null, true);

				return;
			}


			await DeleteMailMessages(null, false, true);
		}

		/// <summary>
		/// If any selected message is unread, all of them are marked read; only when every one is
		/// already read are they marked unread. Example: two selected, one unread, gives two read
		/// messages.
		/// </summary>
		private void OnToggleRead()
		{
			try
			{
				if (this.SelectedMailMessages.Any(m => m.Unread))
				{
					this.OnMarkAsReadAsync();
				}
				else
				{
					this.OnMarkAsUnreadAsync();
				}
			}
			catch (Exception e)
			{
				logger.LogException(e);
			}
		}


		/// <summary>
		/// The assignment inside the condition only feeds the null test; the result is true when
		/// there is a parameter or a selected email and the folder is neither archive nor outbox.
		/// </summary>
		private bool OnMailMessageArchiveCanExecute(MailMessageSummaryViewModel vm)
		{
			return (vm != null || (vm = SelectedEmail) != null) && !IsArchive && !IsOutbox;
		}

		private bool OnMailMessageDeletedCanExecute(MailMessageSummaryViewModel vm)
		{
			return vm != null || SelectedEmail != null;
		}

		private bool OnMailMessagePermanentDeletedCanExecute(MailMessageSummaryViewModel vm)
		{
			return vm != null || SelectedEmail != null;
		}

		private void OnMailMessagePermanentDeleted(MailMessageSummaryViewModel vm)
		{
			ShowPermanentDeleteConfirmation(vm);
		}

		/// <summary>
		/// A null vm with deleteAll false means the current selection. When the user setting skips
		/// confirmation the delete runs at once; otherwise it continues in the dialog callback.
		/// </summary>
		private async void ShowPermanentDeleteConfirmation(MailMessageSummaryViewModel vm, bool deleteAll = false)
		{
			var notification = new DialogConfirmation 
			{ 
				Title = localization.Localize("OSM_ConfirmPermanentDeleteTitle"), 
				Content = localization.Localize("OSM_ConfirmPermanentDeleteMessage") 
			};
			if (userSettings.SkipConfirmPermanentDeleteOfMessage)
				await DeleteMailMessages(vm, true, deleteAll);
			else
				ConfirmationPermanentDeleteInteraction.ShowDialog(notification, c=> OnPermanentDeleteDialogClosed(c, vm, deleteAll));
		}

		/// <summary>
		/// YesAll and NoAll both persist the skip setting, but only Yes and YesAll delete now. So
		/// NoAll deletes nothing this time, yet later permanent deletes run without asking.
		/// </summary>
		private async void OnPermanentDeleteDialogClosed(DialogConfirmation dialogConfirmation, MailMessageSummaryViewModel vm, bool deleteAll = false)
		{
			if (dialogConfirmation.ConfirmResult == MessageBoxResult.YesAll ||
			   dialogConfirmation.ConfirmResult == MessageBoxResult.NoAll)
			{
				userSettings.SkipConfirmPermanentDeleteOfMessage = true;
				userSettings.Save();
			}

			if (dialogConfirmation.ConfirmResult == MessageBoxResult.Yes ||
				dialogConfirmation.ConfirmResult == MessageBoxResult.YesAll)
			{
				await DeleteMailMessages(vm, true, deleteAll);
			}
		}


		/// <summary>
		/// The text goes into SearchOptions, which the data source factory reads, and into
		/// SearchText for binding. The list is then rebuilt, and FolderName is raised because its
		/// prefix depends on the search text.
		/// </summary>
		private void OnSearch(string searchString)
		{
			SearchOptions.SearchText = searchString;
			SearchText = searchString;
			RefreshDataSource();
			RaisePropertyChanged(nameof(FolderName));
		}

		/// <summary>
		/// Choosing the current sort type again reverses the direction when the parameter allows
		/// it; when it does not allow it, the method returns without refreshing. A different type
		/// takes that type's default direction. Both changing paths set ForceFocus and rebuild the
		/// list.
		/// </summary>
		private void OnSortByCommand(MessageSortParams sortParams)
		{
			if (MailMessagesSortType == sortParams.SortType)
			{
				if (sortParams.CanReverse)
				{
					SwitchSortDirection();
				}
				else
				{
					return;
				}
			}
			else
			{
				MailMessagesSortType = sortParams.SortType;
				SortDirection = sortParams.DefaultDirection;
			}

			ForceFocus = true;
			RefreshDataSource();
		}

		/// <summary>
		/// None clears Columns, while Flagged and Unread select one column. Any other value leaves
		/// Columns as it was but still broadcasts the filter and rebuilds the list.
		/// </summary>
		private void OnFilter(MessageFilterParams filterParams)
		{
			if (filterParams.Filter == MessageFilter.None)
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

			RaisePropertyChanged(nameof(FilterOptions));
			MessengerInstance.Send(new MailFilterMessage(filterParams.Filter));
			ForceFocus = true;
			RefreshDataSource();
		}

		private void SwitchSortDirection()
		{
			SortDirection = SortDirection == SortDirection.Ascending ? SortDirection.Descending : SortDirection.Ascending;
		}

		/// <summary>
		/// A null direction toggles. A value equal to the current direction changes nothing and
		/// skips the rebuild; any change sets ForceFocus and rebuilds.
		/// </summary>
		private void OnSortDirectionChanged(SortDirection? direction)
		{
			var refresh = true;
			if (direction != null)
			{
				if (this.SortDirection != direction.Value)
				{
					this.SortDirection = direction.Value;
				}
				else
				{
					refresh = false;
				}
			}
			else
			{
				SwitchSortDirection();
			}

			if (refresh)
			{
				ForceFocus = true;
				RefreshDataSource();
			}
		}

		/// <summary>
		/// The id comes from the parameter or, if null, from SelectedEmail, and the message is
		/// looked up in the current view. Reply, ReplyAll, Forward, and Edit of a draft open the
		/// compose window. Other cases mark the selection read without awaiting, with failures
		/// logged by Forget, and open the viewer window with a view model from the factory.
		/// Exceptions such as a null SelectedEmail with no id are logged, not thrown.
		/// </summary>
		private void StartMailComposition(MailComposeType mailComposeType, int? messageId)
		{
			try
			{
				var id = messageId ?? SelectedEmail.Id;
				var message = ViewSource.FirstOrDefault(x => x.Id == id);
				// As of Mantis #35217 Edit is no longer a special operation. However old folders could still contain a message in that state so we should keep it here.
				if (mailComposeType == MailComposeType.Reply ||
					mailComposeType == MailComposeType.ReplyAll ||
					mailComposeType == MailComposeType.Forward ||
					(mailComposeType == MailComposeType.Edit && message.CombinedFlags.HasFlag(MailMessageFlags.Draft)))
				{
					this.OpenComposeEmailWindowInteraction.ShowComposeWindowFollowUpMail(new ComposeFollowUpMailNotification
					{
						MailComposeType = mailComposeType,
						MessageId = id,
						MailAccount = this.mailAccount,
						SourceAccount = this.mailAccount.Account
					},
					async followUpMailNotification =>
					{
						if (followUpMailNotification.Result)
						{
							// Marks the current selection read, which may include more messages
							// than the one replied to.
							await ModifySeenFlag(FlagOperation.Read);
						}
						else
						{
							var notification = new Prism.Interactivity.InteractionRequest.Notification()
							{
								Title = localization.Localize("OSM_CannotReplyCaption"),
								Content = localization.Localize("OSM_CannotReplyMesssage")
							};
							this.NotificationDialogInteraction.ShowDialog(notification);
						}
					});
				}
				else
				{
					ModifySeenFlag(FlagOperation.Read).Forget(logger);
					this.OpenMailViewerWindowInteraction.ShowMailViewerWindow(new OpenMailViewerWindowNotification
					{
						MailViewContext = new MailViewContext
						{
							SourceAccount = message.MailAccount.Account,
							MailMessage = this.mailMessageViewModelFactory(message),
							SearchOptions = message.SearchOptions
						}
					});
				}
			}
			catch (Exception e)
			{
				logger.LogException(e);
			}
		}

		/// <summary>
		/// Requires a loaded view and a SelectedEmail found in it. Outside the outbox, Reply,
		/// ReplyAll and Forward need a non-draft, and Edit is always allowed. In the outbox only
		/// Edit is allowed. Example: a draft in a normal folder gives Reply false and Edit true.
		/// </summary>
		private bool StartMailCompositionCanExecute(MailComposeType mailComposeType)
		{
			if (this.ViewSource == null)
			{
				return false;
			}

			var result = false;
			var messageId = this.SelectedEmail?.Id;

			if (messageId != null)
			{
				var message = messageId != null ? this.ViewSource.FirstOrDefault(x => x.Id == messageId) : null;

				if (message != null)
				{
					if (!IsOutbox)
					{
						if (mailComposeType == MailComposeType.Reply
						    || mailComposeType == MailComposeType.ReplyAll
						    || mailComposeType == MailComposeType.Forward)
						{
							if (!message.CombinedFlags.HasFlag(MailMessageFlags.Draft))
							{
								result = true;
							}
						}
						else if (mailComposeType == MailComposeType.Edit)
						{
							// As of Mantis #35217 Edit is no longer a special operation. However old folders could still contain a message in that state so we should keep it here.
							result = true;
						}
					}
					else if (mailComposeType == MailComposeType.Edit)
					{
						result = true;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// The local move is skipped when the current folder already has the Junk attribute, but
		/// the account-wide client-to-server sync still runs.
		/// </summary>
		private async void OnMoveToJunk()
		{
			if (SelectedMailMessages.Count > 0)
			{
				if (!CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Junk))
				{
					var messageIds = this.SelectedMailMessages.Select(x => x.Id).ToList();
					await Task.Run(() =>
					{
						this.mailAccount.MoveMessagesToJunk(FolderId, messageIds);
					});
				}

				// IMPORTANT: Junk filtering rule is supported only on Exchange, but as some users want to hide this capability on Exchange
				// to experience the same behavior as on IMAP, we need to enable this behavior on both account types. So the folder recognition will
				// happen on server side
				await ExceptionHelper.HandleExceptionsWithActionAsync(async () =>
				{
					await mailAccount.Commands.SyncClientToServerAsync();
				}, HandleServerOperationException, "ExecuteDependentCommandsAfterMoveToJunk");
			}
		}

		/// <summary>
		/// Disabled in junk and outbox folders and for an empty selection.
		/// </summary>
		private bool OnMoveToJunkCanExecute()
		{
			return !IsJunk && !IsOutbox && SelectedMailMessages.Count > 0;
		}

		/// <summary>
		/// Mirrors OnMoveToJunk: the local move is skipped when already in the inbox, and the
		/// account-wide sync still runs for a non-empty selection.
		/// </summary>
		private async void OnMoveToInbox()
		{
			if (SelectedMailMessages.Count > 0)
			{
				if (!CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Inbox))
				{
					var messageIds = this.SelectedMailMessages.Select(x => x.Id).ToList();
					await Task.Run(() =>
					{
						this.mailAccount.MoveMessagesToInbox(FolderId, messageIds);
					});
				}

				// IMPORTANT: Junk filtering rule is supported only on Exchange, but as some users want to hide this capability on Exchange
				// to experience the same behavior as on IMAP, we need to enable this behavior on both account types. So the folder recognition will
				// happen on server side
				await ExceptionHelper.HandleExceptionsWithActionAsync(async () =>
				{
					await mailAccount.Commands.SyncClientToServerAsync();
				}, HandleServerOperationException, "ExecuteDependentCommandsAfterMoveToInbox");
			}
		}

		/// <summary>
		/// Depends only on the folder, not on the selection; with nothing selected, OnMoveToInbox
		/// does nothing.
		/// </summary>
		private bool OnMoveToInboxCanExecute()
		{
			var result = false;
			if (!CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Inbox)
				&& !IsOutbox)
			{
				result = true;
			}

			return result;
		}

		/// <summary>
		/// PendingDelete folders and the outbox go to permanent deletion with confirmation; every
		/// other folder moves the message to trash.
		/// </summary>
		private async void OnMailMessageDeleted(MailMessageSummaryViewModel mailMessage)
		{
			if (CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.PendingDelete) || IsOutbox)
			{
				ShowPermanentDeleteConfirmation(mailMessage);

				return;
			}

			await DeleteMailMessages(mailMessage, false);
		}
        /// <summary>
        /// Deleting all takes every id in the view. Otherwise a null message or a multi-selection
        /// means all selected messages, and a single selection means just the given message.
        /// Example: with three selected, deleting one of them deletes all three; with one selected,
        /// deleting a different message deletes only that message. Ids are collected before any
        /// await so later selection changes do not alter them.
        /// </summary>
        private async Task DeleteMailMessages(MailMessageSummaryViewModel mailMessage, bool isPermanent, bool isDeleteAll = false)
        {
            List<int> messageIds;
			if (isDeleteAll)
            {
				messageIds = this.ViewSource.Select(x => x.Id).ToList();
            }
			else
            {
				var selection = (mailMessage == null || SelectedMailMessages.Count > 1)
					? this.SelectedMailMessages.ToList()
					: new List<MailMessageSummaryViewModel> { mailMessage };

				messageIds = selection.Select(m => m.Id).ToList();
			}

			if (messageIds.Count > 0)
            {
				// A single deletion clears lastOpenedEmail so the removed message is not marked
				// read when the selection moves on.
				if (messageIds.Count == 1)
					this.lastOpenedEmail = null;

				// Permanent deletes, and any delete in a PendingDelete folder, mark messages
				// deleted on the calling thread; other deletes move them to trash on a worker
				// thread. Both paths then sync the folder to the server.
				if (isPermanent || this.CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.PendingDelete))
				{
					mailAccount.MailMessages.MarkMessagesAsDeleted(messageIds, FolderId);
				}
				else
				{
					await Task.Run(() =>
					{
						this.mailAccount.MoveMessagesToTrash(FolderId, messageIds);
					});
				}

				await ExceptionHelper.HandleExceptionsWithActionAsync(async () =>
				{
					await mailAccount.Commands.SyncClientToServerAsync(FolderId);
				}, HandleServerOperationException, "SyncClientToServer");
			}
		}
        /// <summary>
        /// Uses the same selection rule as DeleteMailMessages. The local move is skipped when the
        /// current folder is already an archive folder, but the folder sync still runs.
        /// </summary>
        private async void OnMailMessageArchived(MailMessageSummaryViewModel mailMessage)
		{
			var selection = (mailMessage == null || SelectedMailMessages.Count > 1)
				? this.SelectedMailMessages.ToList()
				: new List<MailMessageSummaryViewModel> { mailMessage };

			if (selection.Count > 0)
			{
				if (selection.Count == 1)
					this.lastOpenedEmail = null;
				if (!CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Archive))
				{
					var messageIds = selection.Select(x => x.Id).ToList();
					await Task.Run(() => 
					{
						this.mailAccount.MoveMessagesToArchive(FolderId, messageIds);
					});
				}

				await ExceptionHelper.HandleExceptionsWithActionAsync(async () =>
				{
					await mailAccount.Commands.SyncClientToServerAsync(FolderId);
				}, HandleServerOperationException, "SyncClientToServer");
			}
		}

		/// <summary>
		/// With several messages selected, the clicked or chosen message decides the direction: a
		/// flagged one clears flags across the selection and an unflagged one sets them. A message
		/// outside the selection changes nothing. With one or none selected, the parameter or
		/// SelectedEmail is toggled and the matching Set or Clear is sent. The UI state changes
		/// before the server call, and errors are logged.
		/// </summary>
		private async void OnFlaggedChanged(MailMessageSummaryViewModel mailMessage)
		{
			// If a user select multiple messages then a context menu is opened on one of them means that he/she wants to append
			// the new flag to all message selected. So we must toggle all flags according to the context menu item
			if (SelectedMailMessages.Count > 1)
			{
				// There is a special case when the user flagged some random messages and then select them all and right click them
				// in this case we should clear the flags, which means we don't know this from the command parameter (unflagged), so
				// we should evaluate the toggle state here
				if (mailMessage == null)
				{
					mailMessage = SelectedMailMessages.FirstOrDefault(x => x.Flagged) ?? SelectedMailMessages.FirstOrDefault();
				}

				if (SelectedMailMessages.Contains(mailMessage))
				{
					var isFlagged = mailMessage.Flagged;
					// Grouping by the current state lets each group filter to the messages that
					// need to change. Example: A flagged, B and C unflagged, B chosen, gives Set.
					// The unflagged group yields B and C and the flagged group yields an empty
					// array, which ModifyMailMessageFlags ignores.
					var groupedMessages = SelectedMailMessages.GroupBy(m => m.Flagged);
					foreach (var group in groupedMessages)
					{
						var operation = isFlagged ? FlagOperation.Clear : FlagOperation.Set;
						var collection = group.Where(m => operation == FlagOperation.Clear ? m.Flagged : !m.Flagged).ToArray();
						foreach (var message in collection)
						{
							// Every message in the filtered array has the group's state, so this
							// flips each one to the target state.
							message.Flagged = !group.Key;
						}

						try
						{
							await ModifyMailMessageFlags(operation, collection, MailMessageFlags.Flagged);
						}
						catch (Exception e)
						{
							logger.LogException(e);
						}
					}
				}
			}
			else
			{
				if (mailMessage == null)
				{
					mailMessage = SelectedEmail;
				}

				if (mailMessage != null)
				{
					mailMessage.Flagged = !mailMessage.Flagged;
					try
					{
						await ModifyMailMessageFlags(mailMessage.Flagged ?
							FlagOperation.Set :
							FlagOperation.Clear,
							new[] { mailMessage },
							MailMessageFlags.Flagged);
					}
					catch (Exception e)
					{
						logger.LogException(e);
					}
				}
			}
		}

		/// <summary>
		/// Only in a folder with the OutboxFolder flag, it calls DeleteFailedOutboxMessage for the
		/// id and then SendOutboxMessages for the account.
		/// </summary>
		private async void OnMailMessageSend(int? messageId)
		{
			var id = messageId ?? SelectedEmail?.Id;
			if (id != null)
			{
				if (CurrentFolder.FolderFlags.HasFlag(FolderFlags.OutboxFolder))
				{
					mailAccount.MailMessages.DeleteFailedOutboxMessage(id.Value);

					await mailAccount.SendOutboxMessages();
				}				
			}
		}

		/// <summary>
		/// Enabled only for an id in an outbox folder that the account reports as a failed outbox
		/// message.
		/// </summary>
		private bool OnMailMessageSendCanExecute(int? messageId)
		{
			var id = messageId ?? SelectedEmail?.Id;
			return id != null &&
					CurrentFolder.FolderFlags.HasFlag(FolderFlags.OutboxFolder) &&
					mailAccount.MailMessages.IsFailedOutboxMessage(id.Value);
		}

		/// <summary>
		/// Every assignment reloads, even when the same folder is assigned again.
		/// </summary>
		public MailAccountItemViewModel SelectedFolder
		{
			get => selectedFolder;
			set
			{
				selectedFolder = value;
				OnSelectedFolderChanged(selectedFolder);
			}
		}

		/// <summary>
		/// Does nothing for a null folder or one whose account is no longer registered. The order
		/// matters. Preferences are saved first, while FolderId and mailAccount still refer to the
		/// old folder. Then the new folder's state is set, and SetSortType adapts the sort from the
		/// old folder. Stored preferences are applied last and may override that sort. Finally the
		/// list is built with the stored selection and the whole-list commands are re-raised.
		/// </summary>
		private void OnSelectedFolderChanged(MailAccountItemViewModel selectedFolder)
		{
			if (selectedFolder != null && this.application.GetAccount<IMailAccount>(selectedFolder.Account.Account) != null)
			{
				using (performanceMonitor("OnSelectedFolderChanged"))
				{
					SaveMailPreferencesForFolder();
					FolderId = selectedFolder.Id;
					var oldFolder = CurrentFolder;
					mailAccount = selectedFolder.MailAccount;
					CurrentFolder = mailAccount.Folders.GetFolder(FolderId);

					if (CurrentFolder != null)
					{
						IsArchive = CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Archive);
						IsJunk = CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Junk);
						IsOutbox = CurrentFolder.FolderFlags.HasFlag(FolderFlags.OutboxFolder);
						SetSortType(oldFolder, CurrentFolder);
					}
					else
					{
						IsArchive = false;
						IsJunk = false;
						IsOutbox = false;
					}
					lastOpenedEmail = null;

					// Must follow SetSortType, because a stored sort type or direction overrides
					// what SetSortType chose.
					ApplyMailPreferencesForFolder(out var initialSelection);
					PopulateEmails(mailAccount, FolderId, FilterOptions, initialSelection);

					MailMessageDeleteAllCommand.RaiseCanExecuteChanged();
					MailMessageArchiveAllCommand.RaiseCanExecuteChanged();
					MailMessageMarkReadAllCommand.RaiseCanExecuteChanged();
					previousSelectedFolder = selectedFolder as MailFolderViewModel;
				}
			}
		}

		/// <summary>
		/// Writes into the preferences object returned by the service's indexer; it does nothing
		/// before any folder has been selected.
		/// </summary>
		private void SaveMailPreferencesForFolder()
		{
			if (FolderId > 0)
			{
				var preferences = this.preferencesStorageService[this.mailAccount.Account.Id, FolderId];
				preferences.Filter = FilterOptions;
				preferences.SortType = MailMessagesSortType;
				preferences.SortDirection = SortDirection;
				preferences.SelectedMailId = this.SelectedEmail?.Id;
			}
		}

		/// <summary>
		/// DO NOT USE FOR INITIAL STATE (THERE IS SIDE EFFECT ON FOLDER SORTING CHANGE)
		/// </summary>
		private void ApplyMailPreferencesForFolder(out int? selectedMessage)
		{
			// Restores the stored filter, or a default one, and always resets the search. The sort
			// type comes from preferences if stored, otherwise from the folder kind; the direction
			// comes from preferences, otherwise Descending. The stored selected message id is
			// returned through the out parameter. With no folder id, only the filter is reset.
			selectedMessage = default(int?);
			if (FolderId > 0)
			{
				var preferences = this.preferencesStorageService[this.mailAccount.Account.Id, FolderId];
				if (preferences.Filter != null)
				{
					FilterOptions = preferences.Filter;
				}
				else
				{
					FilterOptions = GetDefaultFilterOptions();
				}
				SearchOptions = GetDefaultSearchOptions();

				if (preferences.SortType != null)
				{
					MailMessagesSortType = preferences.SortType.Value;
				}
				else
				{
					// Sent, Drafts and outbox folders default to sorting by send date; every other
					// folder defaults to receive date.
					MailMessagesSortType = (this.CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Sent)||
											this.CurrentFolder.FolderAttributes.HasFlag(MailFolderAttributes.Drafts)||
											IsOutbox) ? MessageSort.DateSent : MessageSort.DateReceived;
				}

                if (preferences.SortDirection != null)
                {
					this.SortDirection = preferences.SortDirection.Value;
                }
                else
                {
                    SortDirection = SortDirection.Descending;
                }

                if (preferences.SelectedMailId != null)
				{
					selectedMessage = preferences.SelectedMailId;
				}
			}
			else
			{
				FilterOptions = GetDefaultFilterOptions();
			}
		}

		/// <summary>
		/// With no old folder (the first selection), the new folder's title option chooses
		/// DateReceived for From and DateSent otherwise, with Descending. Otherwise, only when the
		/// two folders' title options differ, date and person sorts are swapped. Moving into a From
		/// folder turns DateSent into DateReceived and To into From, and the reverse applies the
		/// other way. Other sort types and the direction are kept.
		/// </summary>
		private void SetSortType(Folder oldFolder, Folder newFolder)
		{
			if (oldFolder == null || newFolder == null)
			{
				var fromToType = MailMessageSummaryViewModelFactory.CalculateTitleViewOptions(newFolder);
				MailMessagesSortType = fromToType == TitleViewOption.From ? MessageSort.DateReceived : MessageSort.DateSent;
				this.SortDirection = SortDirection.Descending;
				return;
			}

			var oldFromTo = MailMessageSummaryViewModelFactory.CalculateTitleViewOptions(oldFolder);
			var newFromTo = MailMessageSummaryViewModelFactory.CalculateTitleViewOptions(newFolder);

			if (oldFromTo != newFromTo)
			{
				if (newFromTo == TitleViewOption.From)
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
			await ModifySeenFlag(FlagOperation.Unread);
		}

        private async void OnMarkAsReadAsync()
		{
			await ModifySeenFlag(FlagOperation.Read);
		}

		/// <summary>
		/// flagAll uses the view itself; otherwise the selection is copied. Unread is set locally
		/// first, with Read giving false and any other operation true. lastOpenedEmail is cleared,
		/// the account applies the Seen flag, and the commands whose predicates read Unread are
		/// re-raised.
		/// </summary>
		private async Task ModifySeenFlag(FlagOperation operation, bool flagAll = false)
		{
			IList<MailMessageSummaryViewModel> selection;
			if (flagAll)
			{
				selection = this.viewSource;
			}
			else
			{
				selection = this.SelectedMailMessages.ToList();
			}

			if (selection.Any())
			{
				foreach (var message in selection)
				{
					message.Unread = operation == FlagOperation.Read ? false : true;
				}

				lastOpenedEmail = null;

				await ModifyMailMessageFlags(operation, selection, MailMessageFlags.Seen);

				RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Runs on the UI dispatcher. When the previously single-opened email is still unread, one
		/// message is now selected, the stored summary still lives in this folder, and the new
		/// selection differs, the previous email is marked read. Example: select unread A, then B,
		/// and A becomes read. A multi-selection neither marks anything nor replaces
		/// lastOpenedEmail.
		/// </summary>
		private async void OnSelectionChangedAsync()
		{
			await System.Windows.Application.Current.Dispatcher.InvokeAsync(async () => 
			{
				var selectedCount = SelectedMailMessages.Count();

				if (lastOpenedEmail != null && selectedCount == 1 && lastOpenedEmail.Unread)
				{
					var message = mailAccount.MailMessages.GetMessageSummary(lastOpenedEmail.Id);

					// The folder check skips messages that have moved out of this folder since
					// they were opened.
					if (message != null && message.FolderId == FolderId)
					{
						if (lastOpenedEmail.Id != SelectedEmail.Id)
						{
							lastOpenedEmail.Unread = false;
							await ModifyMailMessageFlags(FlagOperation.Read, new[] { lastOpenedEmail }, MailMessageFlags.Seen);
						}
					}
				}

				if (selectedCount == 1)
				{
					lastOpenedEmail = SelectedEmail;
				}
			});
		}

		/// <summary>
		/// Returns early for an empty list and otherwise logs the operation and hands the view
		/// models, flags and operation to the account.
		/// </summary>
		private async Task ModifyMailMessageFlags(FlagOperation op, IList<MailMessageSummaryViewModel> mailMessageSummaryViewModels, MailMessageFlags flags)
		{
			var messageIds = mailMessageSummaryViewModels.Select(vm => vm.Id).ToArray();
			if (messageIds.Length == 0)
				return;

			logger.Log(LogType.Info, $"ModifyMailMessageFlags: executing {op} operation for {flags} flags...");
			if (op == FlagOperation.Read)
			{
				await mailAccount.ModifyFlags(mailMessageSummaryViewModels, flags, op);
			}
			else
			{
				await mailAccount.ModifyFlags(mailMessageSummaryViewModels, flags, op);
			}
		}

		/// <summary>
		/// Disposes the old view and builds sort options, then creates the new data source from the
		/// sort query, the filter query and the current SearchOptions. ViewSource is assigned
		/// before loading so bindings switch at once. The load, with the preselected id, runs
		/// inside the performance monitor. Callers do not await it.
		/// </summary>
		private async void PopulateEmails(IMailAccount mailAccount, int folderId, FilterOptions selectedFilterOptions, int? messageIdToPreselect = default)
		{
			this.ViewSource?.Dispose();
			var sortOptions = CreateSortOptions();
			var dataSource = this.dataSourceFactory(mailAccount, folderId, sortOptions.ToQuery(), selectedFilterOptions.ToQuery(), this.SearchOptions, sortOptions.SortType);
			this.ViewSource = dataSource;
			using (this.performanceMonitor("Mail list datasource load"))
			{
				await dataSource.Load(new LoadOptions(messageIdToPreselect));
			}
		}

		/// <summary>
		/// Keeps the current account, folder and filter, and passes the selected email's id so the
		/// selection survives re-sorting, filtering and searching.
		/// </summary>
		private void RefreshDataSource()
		{
			this.PopulateEmails(this.mailAccount, this.FolderId, this.FilterOptions, this.SelectedEmail?.Id);
		}

		/// <summary>
		/// The draft, flagged and unread sorts become flag-based sorts with the matching flag
		/// value. Every other value is cast by number, so those MessageSort values must match
		/// MailMessagesSortType numerically.
		/// </summary>
		private SortOptions CreateSortOptions()
		{
			switch (MailMessagesSortType)
			{
				case MessageSort.IsDraft:
					return new SortOptions(Mail.Core.Enums.MailMessagesSortType.Flags, SortDirection, (int)MailMessageFlags.Draft);
				case MessageSort.IsFlagged:
					return new SortOptions(Mail.Core.Enums.MailMessagesSortType.Flagged, SortDirection, (int)MailMessageFlags.Flagged);
				case MessageSort.IsUnread:
					return new SortOptions(Mail.Core.Enums.MailMessagesSortType.Unread, SortDirection, (int)MailMessageFlags.Seen);
				default:
					return new SortOptions((Mail.Core.Enums.MailMessagesSortType)MailMessagesSortType, SortDirection);
			}
		}

		/// <summary>
		/// The account event handlers are weak subscriptions and are not removed here.
		/// </summary>
		public override void Cleanup()
		{
			globalCommands.Search.UnregisterCommand(SearchCommand);
			dateChangedNotifier.DateChanged -= DateChangedNotifierOnDateChanged;
			base.Cleanup();
		}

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
		/// Covers the selection-dependent commands; the whole-list commands are re-raised
		/// separately on folder switch and account removal.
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
		/// Set true on sort, filter and direction changes; a change is raised only when the value
		/// differs.
		/// </summary>
		public bool ForceFocus
		{
			get { return forceFocus; }
			set
			{
				if (forceFocus != value)
				{
					forceFocus = value;
					RaisePropertyChanged();
				}
			}
		}

		public string SearchText
		{
			get { return searchText; }
			set
			{
				if (value != searchText)
				{
					searchText = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Builds a fresh list, one entry per selected message with its account id, account type,
		/// message id, folder id and folder flags, so later selection changes do not alter the
		/// result.
		/// </summary>
		public IEnumerable<MailMessagesInfo> GetSelectedMessagesInfo()
		{
			var result = new List<MailMessagesInfo>();
			foreach (var message in this.SelectedMailMessages)
			{
				var info = new MailMessagesInfo
				{
					AccountId = message.MailAccount.Account.Id,
					MailAccountType = message.MailAccount.MailAccountType,
					MessageId = message.Id,
					FolderId = message.FolderId,
					FolderFlags = message.FolderFlags
				};

				result.Add(info);
			}

			return result;
		}
	}
}
