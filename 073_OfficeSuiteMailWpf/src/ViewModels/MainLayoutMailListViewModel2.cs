/*
 * Runs the mail list pane: it loads a mail folder or a search folder into a list view model built
 * by the injected factories, builds the virtual item source from it, and forwards the toolbar
 * commands to that list view model. Selection changes travel from VirtualItemSelection, through a
 * property binding and SelectionChangeSubject, into SetMailViewContext, which builds the
 * MailMessageViewModel for the reading pane. The same changes are written back into the folder's
 * remembered initial selection. Reply, forward, edit, save, print and delete act on the current
 * selection. Dialogs are raised through InteractionRequest properties that the view answers.
 */
using QuareFen.Extensions;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Interop;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Mail.Wpf.Events;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Extensions;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Settings;
using OfficeSuite.Localization.Resources;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;
using System.Windows.Threading;
using Account = OfficeSuite.Organizer.Common.Data.Account;
using DelegateCommand = Prism.Commands.DelegateCommand;
using IConfirmable = OfficeSuite.Organizer.Wpf.Core.IConfirmable;

namespace OfficeSuite.Mail.Wpf.ViewModels;

/// <summary>
/// Besides being the list pane's view model, it acts as an IConfirmable for its own
/// ConfirmedDelegateCommand instances. As an IMailMessageSource it forwards to the current Items
/// source. It also supplies folder names and the current sort settings through the provider
/// interfaces.
/// </summary>
public class MainLayoutMailListViewModel2 : LayoutViewModelBase2, IConfirmable, IFolderNameProvider, ISortTypeProvider, ISortDirectionProvider, IMailMessageSource
{
    /// <summary>
    /// Account lookups go through this object. GetAccount returns null for an unknown account, and
    /// every caller here checks for that before use.
    /// </summary>
    private readonly IMailApplication application;
    /// <summary>
    /// Builds the list view model for a real mail folder. It gets the sort direction and sort type
    /// that LoadInternal copied from the folder, so the new list starts with the folder's saved
    /// sort.
    /// </summary>
    private readonly Func<MailFolder, SortDirection, SortType, FolderMailListViewModel2> folderMailListViewModelFactory;
    private readonly Func<SearchFolder, SortDirection, SortType, SearchFolderMailListViewModel2> searchFolderMailListViewModelFactory;
    /// <summary>
    /// Used only by CreateMailMessageViewModel. It takes the account, the light summary, and the
    /// flags and attributes of the message's folder, falling back to default when the folder isn't
    /// found.
    /// </summary>
    private readonly Func<Account, IMailMessageSummaryLight, FolderFlags, MailFolderAttributes, MailMessageViewModel> mailMessageViewModelFactory;
    private readonly IInputOutputService inputOutputService;
    private readonly Func<Account, AccountInfoViewModel> accountInfoViewModelFactory;
    private readonly IApplicationSettingsRepository applicationSettingsRepository;
    /// <summary>
    /// Sits between the SelectedItem binding and SetMailViewContext. TryRaiseSelectionChange feeds
    /// it, and its SelectionChanged event drives the reading pane.
    /// </summary>
    private readonly SelectionChangeSubject selectionChangeSubject;
    /// <summary>
    /// Exactly one binding is kept per items source. OnItemsValueChanging detaches it, and
    /// OnItemsValueChanged replaces it.
    /// </summary>
    private IBinding selectedItemBinding;
    private VirtualItemSelection selection;
    private MailListViewModelBase2 listViewModel;
    private ViewMode viewMode;
    private MailViewContext mailViewContext;
    private AccountInfoViewModel accountInfo;
    /// <summary>
    /// Raised before a user selection replaces the reading pane's message. A handler that sets
    /// Cancel keeps the current MailViewContext.
    /// </summary>
    public event EventHandler<MailViewContextChangingEventArgs> MailViewContextChanging;

    #region InteractionRequests

    /// <summary>
    /// Used by AskForConfirmation. Its result carries both the button pressed and the state of a
    /// "don't ask again" style checkbox.
    /// </summary>
    public InteractionRequest<Notification, CheckboxMessageBoxDialogResult> ConfirmGroupItemCommandInteraction { get; } = new();
    public InteractionRequest<Notification, MessageBoxResult> NotificationDialogInteraction { get; } = new();

    /// <summary>
    /// Used by ShowPermanentDeleteConfirmation. The checkbox result is written to the general
    /// settings.
    /// </summary>
    public InteractionRequest<Notification, CheckboxMessageBoxDialogResult> ConfirmationPermanentDeleteInteraction { get; } = new();
    public InteractionRequest<Notification, OpenMailViewerWindowNotification> OpenMailViewerWindowInteraction { get; } = new();
    /// <summary>
    /// Answers true when the composer opened. StartMailComposition then marks the source message
    /// Seen.
    /// </summary>
    public InteractionRequest<object, bool> OpenComposeEmailWindowInteraction { get; } = new();
    /// <summary>
    /// Sends the localized prompt text. The view answers with a result whose Data holds the chosen
    /// folder path.
    /// </summary>
    public InteractionRequest<string, DialogResult<string>> OpenFolderDialogInteraction { get; } = new();
    /// <summary>
    /// Raised with no payload, and the view does the printing. OnPrintCanExecute allows it only for
    /// a single non-group item.
    /// </summary>
    public InteractionRequest PrintInteractionRequest { get; } = new();
    /// <summary>
    /// Raised each time a new list view model is installed, so the view can refresh command states
    /// that it holds itself.
    /// </summary>
    public InteractionRequest RaiseCanExecuteChangedInteraction { get; } = new();

    #endregion

    #region Constructor
    /// <summary>
    /// InstantiateCommands runs before Selection exists. That is harmless, because the command
    /// delegates read Selection only when invoked, but RaiseCanExecuteChanged must not run before
    /// this constructor finishes.
    /// </summary>
    public MainLayoutMailListViewModel2(IMailApplication application,
        IDispatcher dispatcher,
        ILogger logger,
        ITimeChangedService timeChangedService,
        IApplicationSettingsRepository applicationSettingsRepository,
        Func<MailFolder, SortDirection, SortType, FolderMailListViewModel2> folderMailListViewModelFactory,
        Func<SearchFolder, SortDirection, SortType, SearchFolderMailListViewModel2> searchFolderMailListViewModelFactory,
        Func<Account, IMailMessageSummaryLight, FolderFlags, MailFolderAttributes, MailMessageViewModel> mailMessageViewModelFactory,
        IInputOutputService inputOutputService,
        Func<Account, AccountInfoViewModel> accountInfoViewModelFactory)
            : base(dispatcher, logger, timeChangedService)
    {
        this.applicationSettingsRepository = applicationSettingsRepository;
        this.folderMailListViewModelFactory = folderMailListViewModelFactory;
        this.searchFolderMailListViewModelFactory = searchFolderMailListViewModelFactory;
        this.mailMessageViewModelFactory = mailMessageViewModelFactory;
        this.application = application;
        this.inputOutputService = inputOutputService;
        this.accountInfoViewModelFactory = accountInfoViewModelFactory;
        InstantiateCommands();

        Selection = new VirtualItemSelection();
        // Each selection change refreshes command states and records the remembered selection in
        // the current mail folder. See SelectionInfo_SelectionChanged.
        Selection.SelectionChanged += SelectionInfo_SelectionChanged;

        selectionChangeSubject = new SelectionChangeSubject(logger);
        selectionChangeSubject.SelectionChanged += SelectionChangeSubject_SelectionChanged;
    }

    /// <summary>
    /// Handles user selection changes. The context is always the VirtualItem passed by the
    /// SelectedItem binding. Unlike OnItemsValueChanged, it sets executeDelayedSetAsSeen to true,
    /// so only a selection the user made is flagged for the reading pane's delayed Seen marking.
    /// </summary>
    private void SelectionChangeSubject_SelectionChanged(object sender, object context)
    {
        VirtualItem virtualItem = (VirtualItem)context;
        var mailViewContextChangingEventArgs = new MailViewContextChangingEventArgs(virtualItem);
        MailViewContextChanging?.Invoke(this, mailViewContextChangingEventArgs);
        if (!mailViewContextChangingEventArgs.Cancel)
        {
            SetMailViewContext(virtualItem, executeDelayedSetAsSeen: true);
        }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Most commands wrap the command of the same name on ListViewModel. When the list view model
    /// or its command is missing, Execute does nothing and CanExecute is false. The confirmed
    /// variants get this instance as their IConfirmable. Delete, reply, forward, edit, delete-all,
    /// mark-all-read, save and print go through methods of this class instead.
    /// </summary>
    protected override void InstantiateCommands()
    {
        MarkAsUnreadCommand = new ConfirmedDelegateCommand(logger, this,
            () =>
            {
                ListViewModel?.MarkAsUnreadCommand?.Execute(null);
            },
            () =>
            {
                // The comparison with true turns the null from a missing list view model or
                // command into false. The other CanExecute delegates below use the same pattern.
                return ListViewModel?.MarkAsUnreadCommand?.CanExecute(null) == true;
            }
            )
        { IsActive = true };
        MarkAsReadCommand = new ConfirmedDelegateCommand(logger, this,
            () =>
            {
                ListViewModel?.MarkAsReadCommand?.Execute(null);
            },
            () =>
            {
                return ListViewModel?.MarkAsReadCommand?.CanExecute(null) == true;
            }
            )
        { IsActive = true };

        ToggleReadCommand = new ConfirmedDelegateCommand(logger, this,
            () =>
            {
                ListViewModel?.ToggleReadCommand?.Execute(null);
            },
            () =>
            {
                return ListViewModel?.ToggleReadCommand?.CanExecute(null) == true;
            }
            )
        { IsActive = true };
        FlaggedChangedCommand = new ConfirmedDelegateCommand<object>(logger, this,
            (message) =>
            {
                ListViewModel?.SetUnsetMailMessageFlagCommand?.Execute(message);
            },
            (message) =>
            {
                return ListViewModel?.SetUnsetMailMessageFlagCommand?.CanExecute(message) == true;
            }
            )
        { IsActive = true };
        // CanExecute checks only the ordinary delete. On execution, OnMailMessageDeleted still
        // switches to a permanent delete when the list shows the trash folder.
        MailMessageDeleteCommand = new ConfirmedDelegateCommand<object>(logger, this,
            (message) =>
            {
                OnMailMessageDeleted(message, false);
            },
            (message) =>
            {
                return ListViewModel?.DeleteMailMessagesCommand?.CanExecute(message) == true;
            }
            )
        { IsActive = true };
        // Always goes through OnMailMessageDeleted with permanentDelete set. Whether a
        // confirmation dialog appears depends on the settings and the folder type.
        MailMessagePermanentDeleteCommand = new ConfirmedDelegateCommand<object>(logger, this,
            (message) =>
            {
                OnMailMessageDeleted(message, true);
            },
            (message) =>
            {
                return ListViewModel?.DeletePernamentMailMessagesCommand?.CanExecute(message) == true;
            }
            )
        { IsActive = true };

        MailMessageArchivedCommand = new ConfirmedDelegateCommand<object>(logger, this,
            (message) =>
            {
                ListViewModel?.ArchiveSelectedMailMessagesCommand?.Execute(message);
            },
            (message) =>
            {
                return ListViewModel?.ArchiveSelectedMailMessagesCommand?.CanExecute(message) == true;
            }
            )
        { IsActive = true };
        // A plain DelegateCommand, so it never asks the group-item confirmation. The reply,
        // forward, edit, delete-all, archive-all and mark-all-read commands below are plain too.
        MailMessageSendCommand = new DelegateCommand(
            () =>
            {
                ListViewModel?.MailMessageSendCommand?.Execute(null);
            },
            () =>
            {
                return ListViewModel?.MailMessageSendCommand?.CanExecute(null) == true;
            }
            )
        { IsActive = true };
        MailMessageReplyCommand = new DelegateCommand(
            () =>
            {
                // The task is not awaited. StartMailComposition catches and logs its own
                // exceptions, and Forget logs anything else through the same logger.
                StartMailComposition(MailComposeType.Reply, Selection.SelectedItem).Forget(logger);
            },
            () =>
            {
                return StartMailCompositionCanExecute(MailComposeType.Reply, Selection.SelectedItem);
            }
            )
        { IsActive = true };
        MailMessageReplyAllCommand = new DelegateCommand(
            () =>
            {
                StartMailComposition(MailComposeType.ReplyAll, Selection.SelectedItem).Forget(logger);
            },
            () =>
            {
                return StartMailCompositionCanExecute(MailComposeType.ReplyAll, Selection.SelectedItem);
            }
            )
        { IsActive = true };
        MailMessageForwardCommand = new DelegateCommand(
            () =>
            {
                StartMailComposition(MailComposeType.Forward, Selection.SelectedItem).Forget(logger);
            },
            () =>
            {
                return StartMailCompositionCanExecute(MailComposeType.Forward, Selection.SelectedItem);
            }
            )
        { IsActive = true };
        MailMessageEditCommand = new Prism.Commands.DelegateCommand<object>(
            (param) =>
            {
                // The parameter must be a VirtualItem or null. Null falls back to the selected
                // item, and any other type makes the cast throw.
                StartMailComposition(MailComposeType.Edit, (VirtualItem)param ?? Selection.SelectedItem).Forget(logger);
            },
            (param) =>
            {
                return StartMailCompositionCanExecute(MailComposeType.Edit, (VirtualItem)param ?? Selection.SelectedItem);
            }
            )
        { IsActive = true };
        MailMessageMoveToJunkCommand = new ConfirmedDelegateCommand(logger, this,
            () =>
            {
                ListViewModel?.MoveToJunkCommand?.Execute(null);
            },
            () =>
            {
                return ListViewModel?.MoveToJunkCommand?.CanExecute(null) == true;
            }
            )
        { IsActive = true };
        MailMessageMoveToInboxCommand = new ConfirmedDelegateCommand(logger, this,
            () =>
            {
                ListViewModel?.MoveToInboxCommand?.Execute(null);
            },
            () =>
            {
                return ListViewModel?.MoveToInboxCommand?.CanExecute(null) == true;
            }
            )
        { IsActive = true };
        MailMessageNotJunkCommand = new ConfirmedDelegateCommand(logger, this,
            () =>
            {
                ListViewModel?.NotJunkCommand?.Execute(null);
            },
            () =>
            {
                return ListViewModel?.NotJunkCommand?.CanExecute(null) == true;
            }
            )
        { IsActive = true };
        MailMessageDeleteAllCommand = new DelegateCommand(
            MailMessageDeleteAllExecuted,
            () =>
            {
                // The list view model's delete-all command receives false both here and in
                // MailMessageDeleteAllExecuted, so the check and the action use the same argument.
                return ListViewModel?.DeleteAllMailMessagesCommand?.CanExecute(false) == true;
            }
            )
        { IsActive = true };
        MailMessageArchiveAllCommand = new DelegateCommand(
            () =>
            {
                ListViewModel?.ArchiveAllMailMessagesCommand?.Execute(null);
            },
            () =>
            {
                return ListViewModel?.ArchiveAllMailMessagesCommand?.CanExecute(null) == true;
            }
            )
        { IsActive = true };
        MailMessageMarkReadAllCommand = new DelegateCommand(
            OnMailMessageMarkReadAllExecuted,
            () =>
            {
                return ListViewModel?.MarkAllAsReadCommand?.CanExecute(null) == true;
            }
            )
        { IsActive = true };

        MarkSelectedMessageAsReadCommand = new DelegateCommand(
            () =>
            {
                ListViewModel?.MarkSelectedMessageAsReadCommand?.Execute(null);
            },
            () =>
            {
                return ListViewModel?.MarkSelectedMessageAsReadCommand?.CanExecute(null) == true;
            }
        )
        { IsActive = true };

        // Save and download-and-save share one CanExecute. Only the download variant is a
        // ConfirmedDelegateCommand, and neither of them sets IsActive, unlike PrintCommand.
        SaveMessagesCommand = new DelegateCommand(OnSaveMailMessagesExecuted, OnSaveMailMessagesCanExecute);
        DownloadAndSaveCommand = new ConfirmedDelegateCommand(logger, this, OnDownloadAndSaveMailMessagesExecuted, OnSaveMailMessagesCanExecute);
        PrintCommand = new DelegateCommand(OnPrintExecuted, OnPrintCanExecute) { IsActive = true };

        // Runs after this class's commands exist. RaiseCanExecuteChanged also refreshes
        // SortByCommand and ChangeSortDirectionCommand, which this class does not create.
        base.InstantiateCommands();
    }

    /// <summary>
    /// True only when something is selected and no group header is among it. A null Selection
    /// yields false, because both null-conditional comparisons fail.
    /// </summary>
    private bool OnSaveMailMessagesCanExecute()
    {
        var selection = Selection;
        return selection?.HasSelectedItems == true && selection?.HasSelectedGroups == false;
    }

    #endregion

    #region Common commands and properties

    /// <summary>
    /// Prompts only when group headers are selected and the setting doesn't suppress the prompt.
    /// With no groups selected it returns true without a dialog. OK with the checkbox ticked stores
    /// the suppression setting, so later calls skip the dialog. Any other button returns false, and
    /// the checkbox is then ignored.
    /// </summary>
    public async Task<bool> AskForConfirmation()
    {
        var isConfirmed = true;
        if (Selection.HasSelectedGroups && !application.Settings.DisableConfirmationForCommandExecutionOnGroupItems)
        {
            var dialogResult = await ConfirmGroupItemCommandInteraction.RaiseAsync();
            if (dialogResult.MessageBoxResult == MessageBoxResult.OK)
            {
                if (dialogResult.CheckboxChecked)
                {
                    application.Settings.DisableConfirmationForCommandExecutionOnGroupItems = true;
                }
            }
            else
            {
                isConfirmed = false;
            }
        }
        return isConfirmed;
    }

    public VirtualItemSelection Selection
    {
        get { return selection; }
        set { SetProperty(ref selection, value); }
    }

    /// <summary>
    /// SelectAll runs first. The Selection handed to the list view model in CreateView then holds
    /// every item when MarkAllAsReadCommand runs. Without a list view model nothing is selected or
    /// marked.
    /// </summary>
    private void OnMailMessageMarkReadAllExecuted()
    {
        if (ListViewModel != null)
        {
            SelectAll();
            ListViewModel?.MarkAllAsReadCommand?.Execute(null);
        }
    }

    #endregion

    #region List and grouping, filtering and sorting

    /// <summary>
    /// Always derived from Items, giving 0 before any source exists. Writes are ignored, and
    /// changes are announced with RaisePropertyChanged(nameof(Count)).
    /// </summary>
    public override int Count
    {
        get { return Items?.Count ?? 0; }
        set { }
    }

    /// <summary>
    /// Rebuilds the items source from the current ViewMode, SortDirection and SortType. The initial
    /// selection is set on the new source before it is assigned to Items, so it is already in place
    /// when OnItemsValueChanged reads Selection.SelectedItem. InitializeCommands then receives this
    /// instance and the shared Selection.
    /// </summary>
    protected override void CreateView()
    {
        if (ListViewModel != null)
        {
            var threadedVirtualItemsSource = ListViewModel.VirtualItemSourceFactory(ViewMode, SortDirection, SortType);
            SetInitialSelection(threadedVirtualItemsSource);
            Items = threadedVirtualItemsSource;
            ListViewModel.InitializeCommands(this, Selection);
            RaisePropertyChanged(nameof(Count));
        }
    }

    /// <summary>
    /// Detaches the binding to the old source before Items changes, so selection changes from the
    /// outgoing source no longer reach SelectionChangeSubject.
    /// </summary>
    protected override void OnItemsValueChanging()
    {
        selectedItemBinding?.Detach();
    }

    protected override void OnItemsValueChanged()
    {
        // Each later change of Selection.SelectedItem is passed to TryRaiseSelectionChange, which
        // decides whether SelectionChangeSubject_SelectionChanged fires.
        selectedItemBinding = Selection.BindProperty(m => m.SelectedItem).ToCommand((selectedItem) =>
        {
            selectionChangeSubject.TryRaiseSelectionChange(selectedItem);
        });

        // Shows the item selected by SetInitialSelection at once. executeDelayedSetAsSeen is false
        // here, so a message shown only because the list was rebuilt is not flagged for delayed
        // Seen marking.
        SetMailViewContext(Selection.SelectedItem, false);
    }
    #endregion

    #region Properties

    private void OnDownloadAndSaveMailMessagesExecuted()
    {
        // Fetches each message with DownloadMessageAsync instead of reading the local MIME stream,
        // after the user picks a destination folder.
        SaveMailMessagesExecutedAsync(useLocalCache: false).Forget(logger);
    }

    /// <summary>
    /// A single, non-group selection opens a save-file dialog for one .eml file. Anything else,
    /// such as two messages or a group, asks for a folder and saves every selected message there
    /// from the local cache.
    /// </summary>
    private void OnSaveMailMessagesExecuted()
    {
        if (Selection?.IsSingleSelection == true && !Selection.SelectedItem.IsGroup())
        {
            SaveSingleMessageAsync(Selection.SelectedItem).Forget(logger);
        }
        else
        {
            SaveMailMessagesExecutedAsync(useLocalCache: true).Forget(logger);
        }
    }

    /// <summary>
    /// Continues only when the folder dialog returns OK. IOException and
    /// UnauthorizedAccessException are shown in a notification, including the IOException that
    /// SaveSelectedMailMessagesAsync throws for a missing folder. Any other exception is rethrown
    /// to the caller's Forget.
    /// </summary>
    private async Task SaveMailMessagesExecutedAsync(bool useLocalCache, CancellationToken cancellationToken = default)
    {
        var dialogResult = await OpenFolderDialogInteraction.RaiseAsync(OfficeStrings.OSM_SelectDestinationFolder);
        if (dialogResult.Result == MessageBoxResult.OK)
        {
            try
            {
                await SaveSelectedMailMessagesAsync(dialogResult.Data, useLocalCache, cancellationToken);
            }
            catch (Exception ex)
            {
                if (ex is IOException or UnauthorizedAccessException)
                {
                    var notification = new Notification(OfficeStrings.OSM_SaveMailMessageErrorDialogTitle, ex.Message);
                    await NotificationDialogInteraction.RaiseAsync(notification);
                }
                else
                {
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when the item's account is unknown. A thread is saved as its first message. The
    /// file name is proposed from the subject with an .eml extension. A null path from the dialog
    /// means the user cancelled. FileMode.Create overwrites an existing file. Any exception,
    /// including one from the worker thread, is logged and then shown as an error notification.
    /// </summary>
    private async Task SaveSingleMessageAsync(VirtualItem virtualItem)
    {
        var currentAccount = application.GetAccount<IMailAccount>(virtualItem.ListItemId.Account);

        if (currentAccount != null)
        {
            try
            {
                MailListItemViewModel item = null;
                if (virtualItem.Data is MailThreadListItemViewModel thread)
                {
                    item = thread.MailMessages.First();
                }
                else
                {
                    item = (MailMessageListItemViewModel)virtualItem.Data;
                }
                var mailMessageId = item.AccountItem.Id;
                var subject = item.Subject;

                // Only ids above zero are written. For other ids the method returns without
                // opening a dialog.
                if (mailMessageId > 0)
                {
                    var proposeFileName = new FileName(subject, ".eml");
                    var saveFilePath = inputOutputService.SaveFileDialog(
                        defaultPath: null,
                        fileName: proposeFileName.Name,
                        title: OfficeStrings.OSM_SaveMailMessageAsTitle);

                    if (saveFilePath != null)
                    {
                        // The MIME stream is copied on a thread-pool thread, so a large message
                        // doesn't block the dispatcher while the file is written.
                        await Task.Run(() =>
                        {
                            using var mimeMessageStream = currentAccount.MailMessages.GetMimeMessageStream((ulong)mailMessageId);
                            using var fileStream = new FileStream(saveFilePath, FileMode.Create);
                            mimeMessageStream.CopyTo(fileStream);
                        });
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception);
                var notification = new Notification(OfficeStrings.OSM_ErrorDialogCaption, exception.Message);
                await NotificationDialogInteraction.RaiseAsync(notification);
            }
        }
    }

    /// <summary>
    /// Throws IOException when the folder is missing. ExpandSelectedGroups runs first, so selected
    /// group headers contribute their messages to the snapshot. Messages are grouped by account,
    /// and accounts that GetAccount doesn't know are skipped. Each account is saved by its own
    /// task, and the tasks run together. When all succeed, Explorer opens the folder with the saved
    /// files selected.
    /// </summary>
    public async Task SaveSelectedMailMessagesAsync(string folderPath, bool userLocalCache, CancellationToken cancellationToken)
    {
        if (Directory.Exists(folderPath))
        {
            List<Task<List<string>>> tasks = new();
            Selection.ExpandSelectedGroups();

            foreach (var accountItems in ((IMailMessageSource)Items).GetMailMessageListItemViewModels(Selection.SelectedItemsSnapshot.SelectMany(item => item.Value)).GroupBy(m => m.AccountItem.Account))
            {
                var accountId = accountItems.Key;
                if (application.GetAccount<IMailAccount>(accountItems.Key) != null)
                {
                    // Duplicate ids within one account are saved once, keeping the first
                    // occurrence. For example, ids 5, 7, 5 give two files, for 5 and 7.
                    tasks.Add(SaveAccountMessageAsync(accountId, accountItems.GroupBy(x => x.Id).Select(g => g.First()), folderPath, userLocalCache, cancellationToken));
                }
            }

            // If any task throws, WhenAll rethrows and Explorer is not opened. Otherwise every
            // task has completed, so reading Result doesn't block.
            await Task.WhenAll(tasks);
            var savedFiles = tasks.SelectMany(t => t.Result).ToArray();
            WindowsExplorer.OpenFolderAndSelectFiles(folderPath, savedFiles);
        }
        else
        {
            throw new IOException("Selected folder doesn't exists");
        }
    }

    /// <summary>
    /// Writes one .eml file per message and returns the paths it wrote, or an empty list for an
    /// unknown account. Each call owns its savedFiles list, so the parallel per-account tasks share
    /// no list. The whole loop runs on a thread-pool thread.
    /// </summary>
    private async Task<List<string>> SaveAccountMessageAsync<T>(Account account, IEnumerable<T> mailMessages, string destinationDirectory, bool useLocalCache, CancellationToken cancellationToken)
        where T : IHasUid, IHasFolderId, IHasSubject
    {
        List<string> savedFiles = new();
        var currentAccount = application.GetAccount<IMailAccount>(account);
        if (currentAccount != null)
        {
            await Task.Run(async () =>
            {
                foreach (var message in mailMessages)
                {
                    // The base name always comes from the subject. GenerateNonExistingFileName
                    // proposes a name not yet present in the directory, and it is called again for
                    // each retry.
                    var originalName = new FileName(message.Subject, ".eml");
                    var initialFileName = originalName.GenerateNonExistingFileName(destinationDirectory);
                    var fullPath = Path.Combine(destinationDirectory, initialFileName.Name);

                    // Retry loop for name clashes. CreateNew throws IOException when the file
                    // already exists, for example when another task of this save wrote the same
                    // subject first. The name is then generated again and the write retried. Any
                    // other IOException, also one after this write created the file, is rethrown
                    // and ends the whole save.
                    while (true)
                    {
                        var created = false;
                        try
                        {

                            // The path is rebuilt from initialFileName on every attempt, so a
                            // retry uses the name generated in the catch block below.
                            var fullpath = Path.Combine(destinationDirectory, initialFileName.Name);

                            if (useLocalCache)
                            {
                                using (var mimeMessageStream = currentAccount.MailMessages.GetMimeMessageStream(message.Id))
                                using (FileStream fileStream = new FileStream(fullpath, FileMode.CreateNew))
                                {
                                    // created is set only once CreateNew has opened the file, so a
                                    // later IOException while copying ends the save instead of
                                    // retrying. The download branch never sets it.
                                    created = true;
                                    mimeMessageStream.CopyTo(fileStream);
                                }
                            }
                            else
                            {
                                await currentAccount.DownloadMessageAsync(message.FolderId, message.Id, fullpath, cancellationToken);
                            }
                            // A path is recorded only after its write finished, so the list handed
                            // to Explorer holds only completed files.
                            savedFiles.Add(fullpath);
                            break;
                        }
                        catch (IOException)
                        {
                            if (created || !File.Exists(fullPath))
                            {
                                throw;
                            }

                            initialFileName = originalName.GenerateNonExistingFileName(destinationDirectory);
                            fullPath = Path.Combine(destinationDirectory, initialFileName.Name);
                        }
                    }
                }
            });
        }

        return savedFiles;
    }

    /// <summary>
    /// The command properties are publicly settable. RaiseCanExecuteChanged dereferences most of
    /// them without a null check.
    /// </summary>
    public DelegateCommand MarkAsUnreadCommand { get; set; }
    public DelegateCommand MarkAsReadCommand { get; set; }
    public DelegateCommand ToggleReadCommand { get; set; }
    public Prism.Commands.DelegateCommand<object> MailMessageDeleteCommand { get; set; }
    public Prism.Commands.DelegateCommand<object> MailMessagePermanentDeleteCommand { get; set; }
    public Prism.Commands.DelegateCommand<object> MailMessageArchivedCommand { get; set; }
    public DelegateCommand MailMessageDeleteAllCommand { get; set; }
    public DelegateCommand MailMessageArchiveAllCommand { get; set; }
    public DelegateCommand MailMessageMarkReadAllCommand { get; set; }
    public Prism.Commands.DelegateCommand<object> FlaggedChangedCommand { get; set; }
    public DelegateCommand MailMessageSendCommand { get; set; }
    public DelegateCommand MailMessageReplyCommand { get; set; }
    public DelegateCommand MailMessageReplyAllCommand { get; set; }
    public DelegateCommand MailMessageForwardCommand { get; set; }
    public Prism.Commands.DelegateCommand<object> MailMessageEditCommand { get; set; }
    public DelegateCommand MailMessageMoveToJunkCommand { get; set; }
    public DelegateCommand MailMessageMoveToInboxCommand { get; set; }
    public DelegateCommand MailMessageNotJunkCommand { get; set; }
    public DelegateCommand SaveMessagesCommand { get; set; }
    public DelegateCommand DownloadAndSaveCommand { get; set; }
    public DelegateCommand PrintCommand { get; set; }
    public DelegateCommand MarkSelectedMessageAsReadCommand { get; set; }

    /// <summary>
    /// Asks first when ShouldShowPernamentDeleteConfirmation holds, that is, in the trash folder
    /// with the prompt setting on, or in the outbox. Otherwise it deletes at once. The dialog runs
    /// without being awaited, and the return prevents the direct delete from also running.
    /// </summary>
    private void MailMessageDeleteAllExecuted()
    {
        if (ShouldShowPernamentDeleteConfirmation)
        {
            ShowPermanentDeleteConfirmation(() =>
            {
                ListViewModel?.DeleteAllMailMessagesCommand?.Execute(false);
            }).Forget(logger);
            return;
        }

        ListViewModel?.DeleteAllMailMessagesCommand?.Execute(false);
    }

    /// <summary>
    /// The checkbox is honoured whether or not OK was pressed: ticking it always turns off
    /// PromptForConfirmPermanentDeleteOfMessage. confirmAction runs only on OK.
    /// </summary>
    private async Task ShowPermanentDeleteConfirmation(Action confirmAction)
    {
        Notification notification = new Notification(OfficeStrings.OSM_ConfirmPermanentDeleteTitle, OfficeStrings.OSM_ConfirmPermanentDeleteMessage);

        var dialogResult = await ConfirmationPermanentDeleteInteraction.RaiseAsync(notification);

        if (dialogResult.CheckboxChecked)
        {
            applicationSettingsRepository.Write((IGeneralSettings settings) => { settings.PromptForConfirmPermanentDeleteOfMessage = false; });
        }
        if (dialogResult.MessageBoxResult == MessageBoxResult.OK)
        {
            confirmAction();
        }
    }


    /// <summary>
    /// Picks one of three paths. Forwarding with more than one selected mail item builds one new
    /// message carrying the selection as Rfc822Messages. Reply, reply-all, forward and edit of a
    /// draft open the composer on one message. Edit of a non-draft opens the message in a viewer
    /// window. Items whose Data isn't a MailListItemViewModel do nothing, and any exception is only
    /// logged.
    /// </summary>
    private async Task StartMailComposition(MailComposeType mailComposeType, VirtualItem virtualItem)
    {
        try
        {
            if (virtualItem?.Data is MailListItemViewModel mailListItemViewModel)
            {
                // GetSelectedItems is re-enumerated on each call, so both calls read the current
                // selection snapshot.
                if (mailComposeType == MailComposeType.Forward && GetSelectedItems()?.HasMoreThanOne() == true)
                {
                    var item = GetSelectedItems()?.FirstOrDefault(x => !x.IsDraft);
                    // The From address and source account come from the first selected item that
                    // isn't a draft. With only drafts selected, nothing opens.
                    if (item is null) return;

                    var mailAccount = application.GetAccount<IMailAccount>(item.AccountItem.Account);
                    if (mailAccount is null) return;

                    var mailMessageSummaryAddress = new MailMessageSummaryAddress { Name = mailAccount.DisplayName, Address = mailAccount.MailAddress, Type = MailMessageSummaryAddressTypes.From };
                    var selectedItems = ((IMailMessageSource)Items).GetMailMessageListItemViewModels(Selection.SelectedItemsSnapshot.SelectMany(item => item.Value));

                    await OpenComposeEmailWindowInteraction.RaiseAsync(new ComposeNewMailNotification()
                    {
                        SourceAccount = item.AccountItem.Account,
                        MailMessageDataContext = new MailMessageDataContext()
                        {
                            From = new List<MailMessageSummaryAddress> { mailMessageSummaryAddress },
                            Rfc822Messages = selectedItems.Select(m => new AccountItem(m.AccountItem.Account, m.AccountItem.Id)).ToList()
                        }
                    });
                    return;
                }
                if (mailComposeType == MailComposeType.Reply || mailComposeType == MailComposeType.ReplyAll || mailComposeType == MailComposeType.Forward ||
                    mailComposeType == MailComposeType.Edit && mailListItemViewModel.IsDraft)
                {
                    // Forwarding from a group header uses the first plain message item in the
                    // selection, because the header's own data isn't sent.
                    if (mailComposeType == MailComposeType.Forward && virtualItem.IsGroup())
                    {
                        mailListItemViewModel = GetSelectedItems().FirstOrDefault(x => x is MailMessageListItemViewModel);
                    }
                    if (mailListItemViewModel != null)
                    {
                        // A thread composes against its first message in MailMessages.
                        var mailMessageItem = mailListItemViewModel.MailMessages.FirstOrDefault();
                        if (mailMessageItem != null)
                        {
                            // The composer returns true when it opened. The source message is then
                            // marked Seen. When it returns false, the "cannot reply"
                            // notice is shown.
                            if (await OpenComposeEmailWindowInteraction.RaiseAsync(new ComposeFollowUpMailNotification()
                            {
                                MailComposeType = mailComposeType,
                                MessageId = mailMessageItem.Id,
                                Account = mailMessageItem.Account,
                                SourceAccount = mailMessageItem.Account,
                            }))
                            {
                                var mailAccount = application.GetAccount<IMailAccount>(mailMessageItem.Account);
                                if (mailAccount != null)
                                {
                                    // The light summary is fetched again by id, and ModifyFlags
                                    // then sets Seen on it. A message that no longer exists is
                                    // skipped.
                                    var summary = mailAccount.MailMessages.GetMailMessageSummariesLight(new[] { mailMessageItem.Id }).FirstOrDefault();
                                    if (summary != null)
                                    {
                                        await mailAccount.ModifyFlags(new[] { summary }, MailMessageFlags.Seen, Organizer.Common.Enums.FlagOperation.Set);
                                    }
                                }
                            }
                            else
                            {
                                var notification = new Notification(OfficeStrings.OSM_CannotReplyCaption, OfficeStrings.OSM_CannotReplyMesssage);
                                await NotificationDialogInteraction.RaiseAsync(notification);
                            }
                        }
                    }
                }
                else
                {
                    // Reached only for Edit on a non-draft message. The message id is cast to int
                    // to build the ListItemId used by CreateMailMessageViewModel.
                    var mailMessageItem = mailListItemViewModel.MailMessages.FirstOrDefault();
                    var listItemId = new ListItemId(mailMessageItem.Account, (int)mailMessageItem.Id);
                    var mailMessageViewModel = CreateMailMessageViewModel(listItemId);
                    if (mailMessageViewModel != null)
                    {
                        // The viewer window is not awaited. Forget logs its failures, so this
                        // method returns as soon as the request is raised.
                        OpenMailViewerWindowInteraction.RaiseAsync(new OpenMailViewerWindowNotification()
                        {
                            MailViewContext = new MailViewContext()
                            {
                                SourceAccount = mailListItemViewModel.AccountItem.Account,
                                MailMessage = mailMessageViewModel,
                            }
                        }).Forget(logger);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    /// <summary>
    /// A thread resolves to its only child, or to default when it has several or none. A message
    /// uses its own id. Any other item, such as a group header, stays default, and
    /// CreateMailMessageViewModel then returns null.
    /// </summary>
    MailMessageViewModel CreateMailMessageViewModelForListItem(VirtualItem selectedItem)
    {
        ListItemId mailMessageListItemId = default;
        if (selectedItem.IsThread())
        {
            mailMessageListItemId = ((IThreadedVirtualItemsSource)Items).GetOnlyChildOrDefault(selectedItem.ListItemId);
        }
        else if (selectedItem.IsMessage())
        {
            mailMessageListItemId = selectedItem.ListItemId;
        }

        return CreateMailMessageViewModel(mailMessageListItemId);
    }

    /// <summary>
    /// Returns null for a default id, an unknown account, or a message with no light summary. The
    /// folder is looked up twice, once for its flags and once for its attributes, and each falls
    /// back to default when the folder is missing.
    /// </summary>
    MailMessageViewModel CreateMailMessageViewModel(ListItemId mailMessageListItemId)
    {
        MailMessageViewModel mailMessageViewModel = null;

        if (mailMessageListItemId != default)
        {
            var account = application.GetAccount<IMailAccount>(mailMessageListItemId.Account);
            var summary = account?.MailMessages.GetMailMessageSummariesLight(new ulong[] { (ulong)mailMessageListItemId.Id }).FirstOrDefault();

            if (summary != null)
            {
                var flags = account?.Folders?.GetFolder(summary.FolderId)?.FolderFlags ?? default;
                var folderAttributes = account?.Folders?.GetFolder(summary.FolderId)?.FolderAttributes ?? default;
                mailMessageViewModel = mailMessageViewModelFactory(mailMessageListItemId.Account, summary, flags, folderAttributes);
            }
        }

        return mailMessageViewModel;
    }

    /// <summary>
    /// A resolvable item gets a new context carrying the message, its account and the list's search
    /// highlights. Anything else, including null, clears MailViewContext. Command states are
    /// refreshed in both cases, since reply and print depend on the selection.
    /// </summary>
    void SetMailViewContext(VirtualItem selectedItem, bool executeDelayedSetAsSeen)
    {
        MailMessageViewModel messageViewModel = null;
        if (selectedItem != null)
        {
            messageViewModel = CreateMailMessageViewModelForListItem(selectedItem);
            if (messageViewModel != null)
            {
                MailViewContext = new MailViewContext()
                {
                    SourceAccount = messageViewModel.Account,
                    MailMessage = messageViewModel,
                    ExecuteDelayedSetAsSeen = executeDelayedSetAsSeen,
                    Highlights = ListViewModel.Highlights,
                };
            }
        }
        if (messageViewModel == null)
        {
            MailViewContext = null;
        }
        RaiseCanExecuteChanged();
    }


    /// <summary>
    /// Only message or thread items can compose, so group headers and empty selections return
    /// false. The compose type chooses the rule: forward, reply or reply-all, or edit of a draft.
    /// </summary>
    bool StartMailCompositionCanExecute(MailComposeType mailComposeType, VirtualItem virtualItem)
    {
        bool result = false;
        if (virtualItem?.Data is MailMessageListItemViewModel || virtualItem?.Data is MailThreadListItemViewModel)
        {
            if (mailComposeType == MailComposeType.Forward)
            {
                result = StartForwardCompositionCanExecute();
            }
            else if (mailComposeType == MailComposeType.Reply || mailComposeType == MailComposeType.ReplyAll)
            {
                result = StartReplyReplyAllCompositionCanExecute();
            }
            else if (mailComposeType == MailComposeType.Edit)
            {
                result = StartDraftCompositionCanExecute();
            }
        }

        return result;
    }

    /// <summary>
    /// Flattens the selection snapshot to the items' data of type MailListItemViewModel. Group
    /// headers and unloaded items are filtered out. With no Selection it returns an empty sequence.
    /// </summary>
    IEnumerable<MailListItemViewModel> GetSelectedItems()
    {
        return Selection?.SelectedItemsSnapshot.SelectMany(x => x.Value.Select(i => i.Data).OfType<MailListItemViewModel>()) ?? Enumerable.Empty<MailListItemViewModel>();
    }

    /// <summary>
    /// True when at least one selected item is not a draft. A mix of drafts and sent mail can still
    /// be forwarded.
    /// </summary>
    bool StartForwardCompositionCanExecute()
    {
        bool result = false;
        if (GetSelectedItems().Any(x => !x.IsDraft))
            result = true;

        return result;
    }

    /// <summary>
    /// Needs exactly one selected mail item, no group header, and a non-draft focused item. For
    /// example, two selected messages, or a single draft, give false.
    /// </summary>
    bool StartReplyReplyAllCompositionCanExecute()
    {
        bool result = false;

        if (Selection?.HasSelectedGroups == false && GetSelectedItems().HasSingle() && Selection?.SelectedItem.IsGroup() == false)
        {
            if (!((MailListItemViewModel)Selection?.SelectedItem.Data).IsDraft)
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// The draft check happens at execution instead. Editing a single non-draft is allowed here and
    /// then opens the viewer window in StartMailComposition.
    /// </summary>
    bool StartDraftCompositionCanExecute()
    {
        return Selection?.HasSelectedGroups == false && GetSelectedItems().HasSingle();
    }

    /// <summary>
    /// A permanent request, or any delete inside the trash folder, takes the permanent path. A
    /// confirmation dialog appears when the prompt setting is on, or in the outbox. For example, a
    /// plain delete in the trash with the prompt off deletes permanently without a dialog.
    /// Everywhere else the ordinary delete command runs.
    /// </summary>
    void OnMailMessageDeleted(object message, bool permanentDelete)
    {
        if (permanentDelete || IsTrashFolder)
        {
            if (applicationSettingsRepository.Read<IGeneralSettings>().PromptForConfirmPermanentDeleteOfMessage || ShouldShowPernamentDeleteConfirmation)
            {
                ShowPermanentDeleteConfirmation(() =>
                {
                    ListViewModel?.DeletePernamentMailMessagesCommand.Execute(message);
                }).Forget(logger);
            }
            else // permanently delete without confirmation
            {
                ListViewModel?.DeletePernamentMailMessagesCommand.Execute(message);
            }
        }
        else
        {
            ListViewModel?.DeleteMailMessagesCommand.Execute(message);
        }
    }

    /// <summary>
    /// The outbox always asks. The trash asks only while PromptForConfirmPermanentDeleteOfMessage
    /// is on. Every other folder, and any search list, never asks.
    /// </summary>
    bool ShouldShowPernamentDeleteConfirmation
    {
        get
        {
            return (applicationSettingsRepository.Read<IGeneralSettings>().PromptForConfirmPermanentDeleteOfMessage && IsTrashFolder) || IsOutboxFolder;
        }
    }

    /// <summary>
    /// False for search lists, because only FolderMailListViewModel2 carries FolderOptions.
    /// </summary>
    bool IsTrashFolder
    {
        get
        {
            return ListViewModel is FolderMailListViewModel2 folderMailListViewModel &&
                folderMailListViewModel.FolderOptions.HasFlag(FolderOptions.Trash);
        }
    }

    bool IsOutboxFolder
    {
        get
        {
            return ListViewModel is FolderMailListViewModel2 folderMailListViewModel &&
                folderMailListViewModel.FolderOptions.HasFlag(FolderOptions.Outbox);
        }
    }

    /// <summary>
    /// MailMessageDeleteAllCommand, MailMessageArchiveAllCommand and MailMessageMarkReadAllCommand
    /// are not refreshed here but in the ListViewModel setter, since they depend on the list rather
    /// than on the selection.
    /// </summary>
    protected override void RaiseCanExecuteChanged()
    {
        MarkAsUnreadCommand.RaiseCanExecuteChanged();
        MarkAsReadCommand.RaiseCanExecuteChanged();
        ToggleReadCommand.RaiseCanExecuteChanged();
        FlaggedChangedCommand.RaiseCanExecuteChanged();
        MailMessageDeleteCommand.RaiseCanExecuteChanged();
        MailMessagePermanentDeleteCommand.RaiseCanExecuteChanged();
        MailMessageArchivedCommand.RaiseCanExecuteChanged();
        MailMessageSendCommand.RaiseCanExecuteChanged();
        MailMessageReplyCommand.RaiseCanExecuteChanged();
        MailMessageReplyAllCommand.RaiseCanExecuteChanged();
        MailMessageForwardCommand.RaiseCanExecuteChanged();
        MailMessageEditCommand.RaiseCanExecuteChanged();
        MailMessageMoveToJunkCommand.RaiseCanExecuteChanged();
        MailMessageMoveToInboxCommand.RaiseCanExecuteChanged();
        MailMessageNotJunkCommand.RaiseCanExecuteChanged();
        SortByCommand.RaiseCanExecuteChanged();
        ChangeSortDirectionCommand.RaiseCanExecuteChanged();
        PrintCommand.RaiseCanExecuteChanged();
        SaveMessagesCommand.RaiseCanExecuteChanged();
        DownloadAndSaveCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Set by Load before the folder is loaded. It is null when Load receives null.
    /// </summary>
    public Account CurrentAccount { get; private set; }

    /// <summary>
    /// Rebuilds the list only when the folder differs from the loaded one, or is null. Sort type,
    /// direction and filter columns are copied from the folder before the factory runs.
    /// refreshAction keeps the rebuild step so it can be repeated. AccountInfo appears only when
    /// the folder is the account's root folder. All of this runs inside DisableCreateView.
    /// </summary>
    void LoadInternal(MailFolder mailFolder)
    {
        DisableCreateView(() =>
        {
            // A null folder always passes this check and installs a null list view model, which
            // clears the pane.
            if (mailFolder == null || !mailFolder.Equals(accountItem))
            {
                accountItem = mailFolder;
                if (accountItem != null)
                {
                    SortType = accountItem.SortType;
                    SortDirection = accountItem.SortDirection;
                    FilterColumns = accountItem.FilterColumns;
                }
                if (mailFolder != null)
                {
                    refreshAction = () =>
                    {
                        CreateMailListViewModel(folderMailListViewModelFactory(accountItem as MailFolder, SortDirection, SortType));
                    };
                }
                else
                {
                    refreshAction = () => { CreateMailListViewModel(null); };
                }

                refreshAction();
            }

            if (mailFolder != null && application.GetAccount<IMailAccount>(mailFolder.Account)?.Folders.RootFolder?.Id == mailFolder.FolderId)
            {
                AccountInfo = accountInfoViewModelFactory(mailFolder.Account);
            }
            else
            {
                AccountInfo = null;
            }
        });
    }

    /// <summary>
    /// Chooses what starts selected in a new source. A mail folder supplies its remembered thread
    /// and message ids. A search folder reuses the current selection, where level 1 is a thread and
    /// level 2 a message. When neither leads to a node, the first non-group item is selected
    /// instead.
    /// </summary>
    void SetInitialSelection(IVirtualItemsSource items)
    {
        var initialSelectedMessageId = 0UL;
        var initialSelectedThreadId = 0;
        Account selectedAccount = null;

        if (accountItem is MailFolder mailFolder)
        {
            initialSelectedMessageId = mailFolder.InitialSelectedMessageId;
            initialSelectedThreadId = (int)mailFolder.InitialSelectedThreadId;
            selectedAccount = mailFolder.Account;
        }
        else if (accountItem is SearchFolder)
        {
            // select item from search result that was previously selected in search mode
            VirtualItem virtualItem = Selection.SelectedItem;
            if (virtualItem != null)
            {
                selectedAccount = virtualItem.ListItemId.Account;

                if (virtualItem?.Level == 1)
                {
                    initialSelectedThreadId = virtualItem.ListItemId.Id;
                }
                else if (virtualItem?.Level == 2)
                {
                    initialSelectedMessageId = (ulong)virtualItem.ListItemId.Id;
                }
            }
        }

        VirtualItem messageNode = null;
        VirtualItem threadNode = null;

        // A thread with more than one message is expanded when a message inside it should also be
        // selected. For example, thread 12 with three messages and remembered message 40 is
        // expanded.
        if (initialSelectedThreadId > 0)
        {
            threadNode = items?.SetSelected(1, new ListItemId(selectedAccount, initialSelectedThreadId));
            if (threadNode != null && initialSelectedMessageId > 0)
            {
                var threadViewModel = (MailListItemViewModel)threadNode.Data;
                if (threadViewModel != null && threadViewModel.MessageCount > 1)
                {
                    threadNode.IsExpanded = true;
                }
            }
        }

        if (initialSelectedMessageId > 0)
        {
            // Outside thread view the message is selected directly at level 2. In thread view the
            // thread is selected again through its AccountItem. The message is selected only after
            // expanding a thread that holds more than one message.
            if (ViewMode == default)
            {
                messageNode = items?.SetSelected(2, new ListItemId(selectedAccount, (int)initialSelectedMessageId));
            }
            else if (ViewMode == ViewMode.Threads)
            {
                if (threadNode != null)
                {
                    var mailListItemViewModel = (MailListItemViewModel)threadNode.Data;
                    threadNode = items?.SetSelected(1, mailListItemViewModel.AccountItem);
                    if (threadNode != null && mailListItemViewModel.MessageCount > 1)
                    {
                        threadNode.IsExpanded = true;
                        messageNode = items?.SetSelected(2, new ListItemId(selectedAccount, (int)initialSelectedMessageId));
                    }
                }
            }
        }

        // The fallback selects the first non-group item and loads its data so MessageCount is
        // known. A thread with several messages is expanded, and the current position moves to the
        // next row, its first child.
        if (messageNode == null && threadNode == null && items.Count > 0)
        {
            items.SelectFirstNonGroupItem();
            var currentItem = (VirtualItem)items.CollectionView.CurrentItem;
            if (currentItem != null)
            {
                items.LoadItemsData(new VirtualItem[] { currentItem });

                var currentItemViewModel = currentItem?.Data as MailListItemViewModel;
                if (currentItemViewModel != null && currentItemViewModel.MessageCount > 1)
                {
                    currentItem.IsExpanded = true;
                    items.CollectionView.MoveCurrentToNext();
                }
            }
        }
    }

    /// <summary>
    /// A null item clears CurrentAccount and the list. Otherwise the dynamic cast picks the
    /// LoadInternal overload by runtime type, MailFolder or SearchFolder. Any other runtime type
    /// has no overload and throws RuntimeBinderException.
    /// </summary>
    public void Load(AccountSortItem accountSortItem)
    {
        if (accountSortItem == null)
        {
            CurrentAccount = null;
            LoadInternal((MailFolder)null);
            return;
        }

        CurrentAccount = accountSortItem.Account;

        LoadInternal((dynamic)accountSortItem);
    }

    /// <summary>
    /// Unlike a mail folder, a search folder is always rebuilt, even when the same one is loaded
    /// again. AccountInfo is always cleared, and the sort and filter settings are taken from the
    /// search folder.
    /// </summary>
    void LoadInternal(SearchFolder searchFolder)
    {
        DisableCreateView(() =>
        {
            disableCreateView = true;
            AccountInfo = null;
            accountItem = searchFolder;
            SortType = accountItem.SortType;
            SortDirection = accountItem.SortDirection;
            FilterColumns = accountItem.FilterColumns;
            refreshAction = () =>
            {
                CreateMailListViewModel(searchFolderMailListViewModelFactory(accountItem as SearchFolder, SortDirection, SortType));
            };

            refreshAction();
        });
    }

    /// <summary>
    /// Command states are refreshed later on the dispatcher. Only mail folders remember their
    /// selection, so a search list records nothing.
    /// </summary>
    private void SelectionInfo_SelectionChanged(object sender, EventArgs e)
    {
        dispatcher.InvokeAsync(() =>
        {
            RaiseCanExecuteChanged();
        });

        if (accountItem is MailFolder mailFolder)
        {
            var item = Selection?.SelectedItem;
            // A message records its own id and its parent thread's id. With no parent, as in a
            // flat list, the thread id is 0. A thread records its id and clears the message id.
            if (item?.Level == 2)
            {
                mailFolder.InitialSelectedMessageId = (ulong)(item?.ListItemId.Id ?? 0);
                var parentItem = (Items as IVirtualCollectionViewManager).FindParent(item);
                if (parentItem != null)
                {
                    mailFolder.InitialSelectedThreadId = (ulong)(parentItem?.ListItemId.Id ?? 0);
                }
                else
                {
                    mailFolder.InitialSelectedThreadId = 0;
                }
            }
            else if (item?.Level == 1)
            {
                mailFolder.InitialSelectedThreadId = (ulong)(item?.ListItemId.Id ?? 0);
                mailFolder.InitialSelectedMessageId = 0;
            }
        }
    }

    /// <summary>
    /// The CanExecute refresh is queued on the dispatcher and runs after the setter has built the
    /// new view.
    /// </summary>
    void CreateMailListViewModel(MailListViewModelBase2 viewModel)
    {
        ListViewModel = viewModel;
        dispatcher.InvokeAsync(() =>
        {
            RaiseCanExecuteChanged();
        });
    }

    #endregion


    /// <summary>
    /// ViewModel for middle list area.
    /// </summary>
    public MailListViewModelBase2 ListViewModel
    {
        get => listViewModel;
        // The old list view model is unhooked and disposed only when the value really changed.
        // CreateView runs before the new handlers are attached. The commands that depend on the
        // whole list, and Count, are then refreshed.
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
                    MailMessageDeleteAllCommand.RaiseCanExecuteChanged();
                    MailMessageArchiveAllCommand.RaiseCanExecuteChanged();
                    MailMessageMarkReadAllCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged(nameof(Count));
                    RaiseCanExecuteChangedInteraction.RaiseAsync().Forget(logger);
                }
            }
        }
    }

    public OfficeSuite.Mail.Wpf.Core.ViewMode ViewMode
    {
        // A new view mode rebuilds the view at once, unless disableCreateView is set, as during
        // loading.
        get => viewMode; set
        {
            if (SetProperty(ref viewMode, value))
            {
                if (ListViewModel != null && !disableCreateView)
                {
                    CreateView();
                }
            }
        }
    }

    public MailViewContext MailViewContext
    {
        get { return mailViewContext; }
        set { SetProperty(ref mailViewContext, value); }
    }

    public AccountInfoViewModel AccountInfo
    {
        get { return accountInfo; }
        set { SetProperty(ref accountInfo, value); }
    }

    /// <summary>
    /// Search lists report Search. Every other list, including none, reports Folder.
    /// </summary>
    public MailListMode Mode => ListViewModel is SearchFolderMailListViewModel2 ? MailListMode.Search : MailListMode.Folder;

    private void OnPrintExecuted()
    {
        PrintInteractionRequest.RaiseAsync().Forget(logger);
    }

    /// <summary>
    /// Allows printing only for exactly one selected non-group item. A null Selection makes the
    /// first comparison false.
    /// </summary>
    private bool OnPrintCanExecute()
    {
        var selection = Selection;

        return selection?.HasSelectedGroups == false && selection.HasSelectedItems && selection.IsSingleSelection;
    }

    /// <summary>
    /// Returns an empty string for an unknown account or folder. The folder lookup runs on a
    /// thread-pool thread.
    /// </summary>
    public async Task<string> GetMailMessageFolderNameAsync(Account account, int folderId)
    {
        var folderName = string.Empty;
        var currentAccount = application.GetAccount<IMailAccount>(account);
        if (currentAccount != null)
        {
            var folder = await Task.Run(() =>
            {
                return currentAccount.Folders.GetFolder((ulong)folderId);
            });

            if (folder != null)
            {
                folderName = folder.Name;
            }
        }
        return folderName;
    }

    public async Task<string> GetMailListItemFolderNameAsync(MailListItemViewModel mailListItemViewModel)
    {
        var folderName = string.Empty;
        if (mailListItemViewModel != null)
        {
            var currentAccount = application.GetAccount<IMailAccount>(mailListItemViewModel.Account);
            if (currentAccount != null)
            {
                // ConfigureAwait(false) lets the rest continue off the dispatcher, which is fine
                // because it only reads the folder's name.
                var folder = await Task.Run(() =>
                {
                    return currentAccount.Folders.GetFolder(mailListItemViewModel.FolderId);
                }).ConfigureAwait(false);

                if (folder != null)
                {
                    folderName = folder.Name;
                }
            }
        }

        return folderName;
    }

    /// <summary>
    /// Forwards to the current items source, or returns an empty sequence before a source exists.
    /// </summary>
    IEnumerable<IMailMessageSummaryLight> IMailMessageSource.GetMailMessageSummaries(IEnumerable<VirtualItem> items)
    {
        var result = Enumerable.Empty<IMailMessageSummaryLight>();

        if (Items != null)
        {
            result = ((IMailMessageSource)Items).GetMailMessageSummaries(items);
        }

        return result;
    }

    IEnumerable<MailListItemViewModel> IMailMessageSource.GetMailMessageListItemViewModels(IEnumerable<VirtualItem> items)
    {
        var result = Enumerable.Empty<MailListItemViewModel>();

        if (Items != null)
        {
            result = ((IMailMessageSource)Items).GetMailMessageListItemViewModels(items);
        }

        return result;
    }

    /// <summary>
    /// Unlike the two members above, these members cast Items without a null check. They need a
    /// source that implements IVirtualCollectionViewManager or IVirtualItemCollection.
    /// </summary>
    VirtualItem IMailMessageSource.FindParent(VirtualItem virtualItem)
    {
        return (Items as IVirtualCollectionViewManager).FindParent(virtualItem);
    }

    int IMailMessageSource.Count => (Items as IVirtualItemCollection).Count;

    IEnumerator<VirtualItem> IEnumerable<VirtualItem>.GetEnumerator()
    {
        return (Items as IVirtualCollectionViewManager).GetEnumerator();
    }

    public bool Remove(VirtualItem virtualItem) => (Items as IVirtualItemCollection).Remove(virtualItem);

    /// <summary>
    /// The non-generic enumerator reuses the generic one, so both walk the same items source.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return (this as IEnumerable<VirtualItem>).GetEnumerator();
    }

    /// <summary>
    /// Exposes the base class's current sort settings through the provider interfaces. LoadInternal
    /// copied these from the loaded folder.
    /// </summary>
    SortType ISortTypeProvider.SortType => SortType;
    SortDirection ISortDirectionProvider.SortDirection => SortDirection;
}
