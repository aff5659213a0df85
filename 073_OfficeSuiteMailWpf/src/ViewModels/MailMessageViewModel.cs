/*
 * Wraps one mail message summary as a bindable WPF view model that exposes its flags, folder and
 * delivery data and a set of commands acting on it. The constructor copies the summary's values
 * and subscribes weakly to the account's message-update events and the application's
 * account-removal event, so folder, flag and command states follow changes made elsewhere.
 * Commands that change the message first pass CheckMessageExistsAndFullyDownloaded. They then
 * either flip local flags and call the account, or queue a move or delete, close the view through
 * CloseInteraction and sync the affected folders with the server. Dialogs are raised through
 * interaction requests that the view answers.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using QuareFen.Wpf.Utils;
using Prism.Commands;
using Prism.Mvvm;
using OfficeSuite.CalculatedProperties;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core.DragAndDrop;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using MimeKit;
using OfficeSuite.Organizer.Data;
using ILogger = OfficeSuite.Framework.ILogger;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;
using ClipboardSafe = PDF.Controls.ClipboardSafe;

namespace OfficeSuite.Mail.Wpf.ViewModels;

/// <summary>
/// The instance itself is handed to account.ModifyFlags and the flag helper classes as the message
/// summary, so the properties implemented here are what those calls read and update.
/// </summary>
public class MailMessageViewModel : BindableBase, IMailMessageSummaryLight, IHasAccount, IHasFlags, IHasUid,
    IHasUtcDeliveryDate, IHasLocalDeliveryDate, IHasSubject, IHasFolderId, ISupportAttachments, IHasSenderCache,
    IHasToCache, IHasSize, IHasImportance, IHasCombinedFlags, IHasClientFlags
{
    /// <summary>
    /// Holds the value behind ClientFlags and is built with OnPropertyChanged as its callback.
    /// </summary>
    public PropertyHelper PropertyHelper { get; private set; }

    public int AttachmentsCount { get; set; }

    public ulong FolderId { get; set; }

    /// <summary>
    /// Get-only: fixed from the summary in the constructor and not refreshed by update events.
    /// </summary>
    public DateTime LocalDeliveryDate { get; }

    private string senderCache = string.Empty;

    public string SenderCache
    {
        get => senderCache;
        // A null assignment is stored as an empty string, so bindings never see null here.
        set => senderCache = value ?? string.Empty;
    }

    private string subject = string.Empty;

    public string Subject
    {
        get => subject;
        // Coerced the same way; the save command builds the suggested .eml file name from this
        // value.
        set => subject = value ?? string.Empty;
    }

    private string toCache = string.Empty;

    public string ToCache
    {
        get => toCache;
        set => toCache = value ?? string.Empty;
    }

    public DateTime UtcDeliveryDate { get; set; }

    public bool HasAttachments { get; set; }

    public ulong Id { get; set; }

    public Account Account { get; set; }

    /// <summary>
    /// FolderAttributes and FolderFlags drive the Junk, Archive and Trash decisions below;
    /// UpdateFolder replaces both when the message is reported in another folder.
    /// </summary>
    public MailFolderAttributes FolderAttributes { get; set; }

    public FolderFlags FolderFlags { get; set; }

    public MailImportance Importance { get; set; }
    public ulong Size { get; set; }

    /// <summary>
    /// Account and part id of an attached message: when the part id is set, IsRfc822 is true and
    /// saving copies that part's stored content instead of the message's MIME stream.
    /// </summary>
    public Account Rfc822Account {get;set;}

    public int? Rfc822MessagePartId { get; set; }

    public Account SourceAccount {get;set;}

    public string ThreadUid { get; set; }

    public DelegateCommand MoveToJunkCommand { get; }

    public DelegateCommand MoveToCommand { get; }

    public DelegateCommand DeleteCommand { get; }

    public DelegateCommand ArchiveCommand { get; }

    public DelegateCommand PreviousMessageCommand { get; }

    public DelegateCommand NextMessageCommand { get; }

    /// <summary>
    /// MarkAsReadCommand and MarkAsUnreadCommand run the same toggle as this command and differ
    /// only in when they can execute.
    /// </summary>
    public DelegateCommand ToggleReadCommand { get; set; }

    public DelegateCommand MarkAsReadCommand { get; set; }

    public DelegateCommand MarkAsUnreadCommand { get; set; }

    public DelegateCommand ToggleFlagCommand { get; set; }

    public DelegateCommand SaveMessageCommand { get; set; }

    public DelegateCommand CopyMessageCommand { get; set; }

    /// <summary>
    /// The view answers with the button pressed and whether its checkbox was ticked; a ticked box
    /// turns off the permanent-delete prompt setting.
    /// </summary>
    public InteractionRequest<Notification, CheckboxMessageBoxDialogResult>
        ConfirmationPermanentDeleteInteraction { get; } = new();

    /// <summary>
    /// Raised for a missing or partly downloaded message and for save failures.
    /// </summary>
    public InteractionRequest<Notification, MessageBoxResult> ErrorDialogInteraction { get; } = new();
  
    private readonly ILogger logger;

    private readonly IGlobalSettings settings;

    private readonly IInputOutputService inputOutputService;

    private readonly IMailApplication application;

    private readonly IExceptionHelper exceptionHelper;

    private readonly IApplicationSettingsRepository applicationSettingsRepository;

    private readonly IAsyncDataObjectFactory asyncDataObjectFactory;

    public MailMessageViewModel(Account account, IMailMessageSummaryLight mailMessageSummary,
        FolderFlags folderFlags, MailFolderAttributes folderAttributes, ILogger logger, IGlobalSettings settings,
        IInputOutputService inputOutputService, IMailApplication application, IExceptionHelper exceptionHelper,
        IApplicationSettingsRepository applicationSettingsRepository,
        IAsyncDataObjectFactory asyncDataObjectFactory)
    {
        // Created before the property block because ClientFlags, assigned there, stores its value
        // through it.
        PropertyHelper = new PropertyHelper(OnPropertyChanged);
        #region Properties

        Account = account;
        Id = mailMessageSummary.Id;
        HasAttachments = mailMessageSummary.HasAttachments;
        AttachmentsCount = mailMessageSummary.AttachmentsCount;
        FolderId = mailMessageSummary.FolderId;
        LocalDeliveryDate = mailMessageSummary.LocalDeliveryDate;
        // OriginalFlags and ModifiedFlagsBits are the inputs that Unread and IsFlagged read back
        // through CombinedFlags.
        ModifiedFlagsBits = mailMessageSummary.ModifiedFlagsBits;
        OriginalFlags = mailMessageSummary.OriginalFlags;
        SenderCache = mailMessageSummary.SenderCache;
        Subject = mailMessageSummary.Subject;
        ToCache = mailMessageSummary.ToCache;
        UtcDeliveryDate = mailMessageSummary.UtcDeliveryDate;
        Importance = mailMessageSummary.Importance;
        Size = mailMessageSummary.Size;
        // IsImportant and IsLowImportance are derived here and again on each update event, while
        // Importance itself is set only here.
        IsImportant = mailMessageSummary.Importance == MailImportance.High;
        IsLowImportance = mailMessageSummary.Importance == MailImportance.Low;
        FolderAttributes = folderAttributes;
        FolderFlags = folderFlags;
        ThreadUid = mailMessageSummary.ThreadUid;
        ClientFlags = mailMessageSummary.ClientFlags;

        #endregion

        #region Commands

        // Can-execute states are re-queried through RaiseCanExecuteChangedForAllCommands when the
        // account is removed or the message's folder changes.
        ToggleReadCommand = new DelegateCommand(OnToggleReadCommand, OnToggleReadCanExecute) { IsActive = true };
        MarkAsReadCommand = new DelegateCommand(OnToggleReadCommand, OnMarkAsReadCanExecute) { IsActive = true };
        MarkAsUnreadCommand = new DelegateCommand(OnToggleReadCommand, OnMarkAsUnreadCanExecute) { IsActive = true };

        ToggleFlagCommand = new DelegateCommand(OnToggleFlagCommand, OnToggleFlagCanExecute) { IsActive = true };

        MoveToJunkCommand = new DelegateCommand(OnMoveToJunkExecuted, OnMoveToJunkCanExecute) { IsActive = true };

        MoveToCommand = new DelegateCommand(OnMoveToExecuted, () =>
        {
            return false;
        }) { IsActive = true };

        DeleteCommand = new DelegateCommand(OnDeleteExecuted, OnDeleteCanExecute) { IsActive = true };

        ArchiveCommand = new DelegateCommand(OnArchiveExecuted, OnArchiveCanExecute) { IsActive = true };

        PreviousMessageCommand = new DelegateCommand(OnPreviousMessageExecuted, () =>
        {
            return false;
        }) { IsActive = true };

        NextMessageCommand = new DelegateCommand(OnNextMessageExecuted, () =>
        {
            return false;
        }) { IsActive = true };

        SaveMessageCommand = new DelegateCommand(OnSaveMessageCommand, OnSaveMessageCanExecute) { IsActive = true };

        CopyMessageCommand = new DelegateCommand(OnCopyMessageCommand, OnCopyMessageCanExecute) { IsActive = true };

        #endregion

        // Handlers are attached only when the account resolves to a mail account; otherwise none
        // of the three events, account removal included, reach this instance. WeakEventManager
        // holds the listener weakly, so the account and application do not keep this view model
        // alive, and the code never unsubscribes.
        var mailAccount = application.GetAccount<IMailAccount>(Account);
        if (mailAccount != null)
        {
            WeakEventManager<IMailAccount, MailMessagesDeleted>.AddHandler(mailAccount, "MailMessagesDeleted", MailMessagesDeletedHandler);
            WeakEventManager<IMailAccount, MailMessagesModifications>.AddHandler(mailAccount, "MailMessagesUpdated", MailMessagesUpdatedHandler);
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, "AccountRemoving", AccountRemoving);
        }

        this.logger = logger;
        this.settings = settings;
        this.inputOutputService = inputOutputService;
        this.application = application;
        this.exceptionHelper = exceptionHelper;
        this.applicationSettingsRepository = applicationSettingsRepository;
        this.asyncDataObjectFactory = asyncDataObjectFactory;
    }

    #region Command Execute

    /// <summary>
    /// Enabled only while the message is read, so running the shared toggle marks it unread.
    /// </summary>
    private bool OnMarkAsUnreadCanExecute()
    {
        return OnToggleReadCanExecute() && !Unread;
    }

    /// <summary>
    /// Enabled only while the message is unread, so the shared toggle marks it read.
    /// </summary>
    private bool OnMarkAsReadCanExecute()
    {
        return OnToggleReadCanExecute() && Unread;
    }

    /// <summary>
    /// Copy is allowed for a non-temporary account, or for an attached message even when the
    /// account is missing or temporary, but never after the account was removed.
    /// </summary>
    private bool OnCopyMessageCanExecute()
    {
        var mailAccount = application.GetAccount<IMailAccount>(Account);
        return !AccountRemoved && ((mailAccount != null && !mailAccount.IsTemp) || IsRfc822);
    }

    /// <summary>
    /// Puts a one-item MailItemsInfo built from GetMessageInfo on the clipboard through the
    /// data-object factory; any failure is only logged, with no dialog.
    /// </summary>
    private void OnCopyMessageCommand()
    {
        try
        {
            var messageInfo = GetMessageInfo();

            ClipboardSafe.SetDataObject(
                asyncDataObjectFactory.Create(new MailItemsInfo { MessagesInfo = new List<MailMessagesInfo> { messageInfo } }),
                false);
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    /// <summary>
    /// Identifies the message by account id, message id and its current folder; once UpdateFolder
    /// has applied a move, FolderId names the new folder.
    /// </summary>
    public MailMessagesInfo GetMessageInfo()
    {
        return new MailMessagesInfo
        {
            AccountId = Account.Id,
            MessageId = Id,
            FolderId = this.FolderId,
            FolderFlags = FolderFlags
        };
    }

    /// <summary>
    /// Raised to have the view close after a move, archive or delete; those methods await it before
    /// the server sync starts, so closing does not wait on the network.
    /// </summary>
    public InteractionRequest CloseInteraction { get; } = new InteractionRequest();

    // Indicate whether the account that this message belongs to has been removed.
    // If the account was removed, all commands that related to account operations should not execute
    private bool accountRemoved;

    /// <summary>
    /// Set only by AccountRemoving. Every assignment re-queries all commands, and the
    /// account-dependent can-execute checks read this flag, so those commands turn off once the
    /// account goes.
    /// </summary>
    private bool AccountRemoved
    {
        get { return accountRemoved; }
        set
        {
            accountRemoved = value;
            RaiseCanExecuteChangedForAllCommands();
        }
    }

    /// <summary>
    /// WPF re-evaluates CanExecute only after such a raise, so this is called whenever account
    /// removal or a folder change may alter what can run.
    /// </summary>
    private void RaiseCanExecuteChangedForAllCommands()
    {
        ToggleReadCommand.RaiseCanExecuteChanged();
        MarkAsReadCommand.RaiseCanExecuteChanged();
        MarkAsUnreadCommand.RaiseCanExecuteChanged();

        ToggleFlagCommand.RaiseCanExecuteChanged();
        MoveToJunkCommand.RaiseCanExecuteChanged();
        MoveToCommand.RaiseCanExecuteChanged();
        DeleteCommand.RaiseCanExecuteChanged();
        ArchiveCommand.RaiseCanExecuteChanged();
        PreviousMessageCommand.RaiseCanExecuteChanged();
        NextMessageCommand.RaiseCanExecuteChanged();
        SaveMessageCommand.RaiseCanExecuteChanged();
        CopyMessageCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Flag, read and delete share this rule: an existing, non-temporary mail account that has not
    /// been removed.
    /// </summary>
    private bool OnToggleFlagCanExecute()
    {
        var account = application.GetAccount<IMailAccount>(Account);
        return !AccountRemoved && account != null && !account.IsTemp;
    }

    /// <summary>
    /// Command handlers are synchronous, so the async work starts here and is passed to Forget with
    /// the logger instead of being awaited.
    /// </summary>
    private void OnToggleFlagCommand()
    {
        OnToggleFlagCommandAsync().Forget(logger);
    }
    
    /// <summary>
    /// The check runs without a dialog. The property flips before the server call so the view
    /// updates at once: IsFlagged's setter writes the local flag bits and calls FlaggedChanged,
    /// then ModifyFlags receives this instance. Exceptions from the check or the call are only
    /// logged.
    /// </summary>
    private async Task OnToggleFlagCommandAsync()
    {
        try
        {
            if (await CheckMessageExistsAndFullyDownloaded(false))
            {
                var account = application.GetAccount<IMailAccount>(Account);
                if (account != null)
                {
                    if (IsFlagged)
                    {
                        IsFlagged = false;
                        await account.ModifyFlags(new[] {this}, MailMessageFlags.Flagged, FlagOperation.Clear);
                    }
                    else
                    {
                        IsFlagged = true;
                        await account.ModifyFlags(new[] {this}, MailMessageFlags.Flagged, FlagOperation.Set);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    private bool OnToggleReadCanExecute()
    {
        var account = application.GetAccount<IMailAccount>(Account);
        return !AccountRemoved && account != null && !account.IsTemp;
    }

    private void OnToggleReadCommand()
    {
        OnToggleReadCommandAsync().Forget(logger);
    }
    
    /// <summary>
    /// Mirrors the flag toggle with Seen, inverted: becoming unread clears Seen, becoming read sets
    /// it. Example: a read message has Seen set, so Unread is false; the first branch sets Unread
    /// true and asks the account to clear Seen. ConfigureAwait(true) keeps the continuation on the
    /// captured UI context.
    /// </summary>
    private async Task OnToggleReadCommandAsync()
    {
        try
        {
            if (await CheckMessageExistsAndFullyDownloaded(false))
            {
                var account = application.GetAccount<IMailAccount>(Account);
                if (account != null)
                {
                    if (!Unread)
                    {
                        Unread = true;
                        await account.ModifyFlags(new[] { this }, MailMessageFlags.Seen, FlagOperation.Clear).ConfigureAwait(true);
                    }
                    else
                    {
                        Unread = false;
                        await account.ModifyFlags(new[] { this }, MailMessageFlags.Seen, FlagOperation.Set).ConfigureAwait(true);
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
    /// Disabled when the message already sits in a Junk folder or in a LocalOnly folder; after a
    /// move UpdateFolder refreshes the attributes, so this turns false once the message reaches
    /// Junk.
    /// </summary>
    private bool OnMoveToJunkCanExecute()
    {
        var account = application.GetAccount<IMailAccount>(Account);
        return !AccountRemoved && account != null && !account.IsTemp
                              && !FolderAttributes.HasFlag(MailFolderAttributes.Junk)
                              && !FolderFlags.HasFlag(FolderFlags.LocalOnly);
    }

    private void OnMoveToJunkExecuted()
    {
        OnMoveToJunkExecutedAsync().Forget(logger);
    }
    
    /// <summary>
    /// Passing true shows an error dialog when the message is gone or partly downloaded, and then
    /// nothing else happens.
    /// </summary>
    private async Task OnMoveToJunkExecutedAsync()
    {
        if (await CheckMessageExistsAndFullyDownloaded(true))
        {
            var messageId = Id;
            // The update event that follows the move changes FolderId to the junk folder.
            var folderId = FolderId;
            var mailAccount = application.GetAccount<IMailAccount>(Account);

            if (mailAccount != null)
            {
                Folder junkFolder = null;
                // The Junk attribute is re-tested against the current value. With no junk folder
                // no move is queued, yet the view still closes and the source folder is still
                // synced.
                if (!FolderAttributes.HasFlag(MailFolderAttributes.Junk))
                {
                    junkFolder = mailAccount.Folders.JunkFolder;
                    if (junkFolder != null)
                    {
                        mailAccount.MailMessages.MoveMessagesTo(FolderId, junkFolder.Id, new[] { messageId });
                    }
                }

                // The view closes first; the command-queue run and the folder syncs then proceed
                // together through Task.WhenAll, with the source synced under the folder id
                // captured above.
                await CloseInteraction.RaiseAsync().ConfigureAwait(true);
                // Failures of the sync step go to the exception helper with an empty callback and
                // this operation name.
                await exceptionHelper.HandleExceptionsWithActionAsync(
                    async () =>
                    {
                        var tasks = new List<Task>();

                        tasks.Add(mailAccount.ExecuteCommandsQueueAsync(ExecutionPriority.Foreground));
                        tasks.Add(mailAccount.SyncFolderClientToServerAsync(folderId, ExecutionPriority.Foreground));
                        if (junkFolder != null)
                        {
                            tasks.Add(mailAccount.SyncFolderClientToServerAsync(junkFolder.Id, ExecutionPriority.Foreground));
                        }

                        await Task.WhenAll(tasks);
                    }, (exc, op) => {}, "ExecuteDependentCommandsAfterMoveToJunk");
            }
        }
    }

    private void OnMoveToExecuted()
    {
    }

    private bool OnDeleteCanExecute()
    {
        var account = application.GetAccount<IMailAccount>(Account);
        return !AccountRemoved && account != null && !account.IsTemp;
    }

    private void OnDeleteExecuted()
    {
        OnDeleteExecutedAsync().Forget(logger);
    }

    /// <summary>
    /// Outside Trash the message takes the non-permanent path. In Trash it is removed permanently,
    /// either at once when the prompt setting is off or after the view answers the confirmation
    /// with Yes.
    /// </summary>
    private async Task OnDeleteExecutedAsync()
    {
        if (await CheckMessageExistsAndFullyDownloaded(true))
        {
            if (FolderAttributes.HasFlag(MailFolderAttributes.Trash))
            {
                var notification = new Notification(OfficeStrings.OSM_ConfirmPermanentDeleteTitle,
                    OfficeStrings.OSM_ConfirmPermanentDeleteMessage);
                if (!applicationSettingsRepository.Read<IGeneralSettings>().PromptForConfirmPermanentDeleteOfMessage)
                {
                    await DeleteMailMessages(true).ConfigureAwait(true);
                }
                else
                {
                    var result = await ConfirmationPermanentDeleteInteraction.RaiseAsync(notification).ConfigureAwait(true);
                    // A ticked checkbox switches the prompt off even when the answer is not Yes,
                    // so later permanent deletes skip the dialog.
                    if (result.CheckboxChecked)
                    {
                        applicationSettingsRepository.Write(settings =>
                        {
                            settings.PromptForConfirmPermanentDeleteOfMessage = false;
                        });
                    }

                    if (result.MessageBoxResult == MessageBoxResult.Yes)
                    {
                        await DeleteMailMessages(true).ConfigureAwait(true);
                    }
                }
            }
            else
            {
                await DeleteMailMessages(false).ConfigureAwait(true);
            }
        }
    }

    /// <summary>
    /// isDeleteAll only appears in the log line. Example: a message in Inbox, with a Trash folder
    /// present, is moved to Trash and both Inbox and Trash are synced. The same message deleted
    /// permanently, or one already in Trash, is marked deleted in place and only its own folder is
    /// synced, because trashFolder stays null.
    /// </summary>
    private async Task DeleteMailMessages(bool isPermanent, bool isDeleteAll = false)
    {
        logger.LogInfo($"{GetType()}.DeleteMailMessages isPermanent={isPermanent}, isDeleteAll={isDeleteAll}");

        // Delete this message
        var id = Id;
        // Id and FolderId are copied before the work is queued because an update event can rewrite
        // FolderId while the sync below runs.
        var folderId = FolderId;
        var mailAccount = application.GetAccount<IMailAccount>(Account);
        if (mailAccount != null)
        {
            Folder trashFolder = null;

            // A message that is not already in Trash and is not being deleted permanently is moved
            // to the Trash folder. Otherwise it is marked as deleted in place. If the account has
            // no Trash folder, the non-permanent path marks it as deleted in place too.
            if (!isPermanent && !FolderAttributes.HasFlag(MailFolderAttributes.Trash))
            {
                trashFolder = mailAccount.Folders.TrashFolder;
                if (trashFolder != null)
                {
                    mailAccount.MailMessages.MoveMessagesTo(folderId, trashFolder.Id, new[] {id});
                }
                else
                {
                    mailAccount.MailMessages.MarkMessagesAsDeleted(new[] {id}, folderId);
                }
            }
            else
            {
                mailAccount.MailMessages.MarkMessagesAsDeleted(new[] {id}, folderId);
            }

            // Same close-then-sync order as the junk move.
            await CloseInteraction.RaiseAsync().ConfigureAwait(true);
            await exceptionHelper.HandleExceptionsWithActionAsync(
                async () =>
                {
                    var tasks = new List<Task> { mailAccount.ExecuteCommandsQueueAsync(ExecutionPriority.Foreground),
                                            mailAccount.SyncFolderClientToServerAsync(folderId, ExecutionPriority.Foreground)
                                          };

                    if (trashFolder != null)
                    {
                        tasks.Add(mailAccount.SyncFolderClientToServerAsync(trashFolder.Id, ExecutionPriority.Foreground));
                    }

                    await Task.WhenAll(tasks);
                },
                (exc, op) => { }, "SyncClientToServer");
        }
    }

    /// <summary>
    /// Same shape as the junk check but uses the Archive attribute; LocalOnly folders never offer
    /// archiving.
    /// </summary>
    private bool OnArchiveCanExecute()
    {
        var account = application.GetAccount<IMailAccount>(Account);
        return !AccountRemoved && account != null && !account.IsTemp
                              && !FolderAttributes.HasFlag(MailFolderAttributes.Archive)
                              && !FolderFlags.HasFlag(FolderFlags.LocalOnly);
    }

    private void OnArchiveExecuted()
    {
        OnArchiveExecutedAsync().Forget(logger);
    }

    /// <summary>
    /// Follows the junk move with the archive folder: if the account has no archive folder nothing
    /// moves, but the view still closes and the source folder is synced.
    /// </summary>
    private async Task OnArchiveExecutedAsync()
    {
        if (await CheckMessageExistsAndFullyDownloaded(true).ConfigureAwait(true))
        {
            var messageId = Id;
            // The update event that follows the move changes FolderId to the archive folder.
            var folderId = FolderId;
            var mailAccount = application.GetAccount<IMailAccount>(Account);

            if (mailAccount != null)
            {
                Folder archiveFolder = null;
                if (!FolderAttributes.HasFlag(MailFolderAttributes.Archive))
                {
                    archiveFolder = mailAccount.Folders.ArchiveFolder;
                    if (archiveFolder != null)
                    {
                        mailAccount.MailMessages.MoveMessagesTo(FolderId, archiveFolder.Id, new[] {messageId});
                    }
                }

                await CloseInteraction.RaiseAsync().ConfigureAwait(true);

                await exceptionHelper.HandleExceptionsWithActionAsync(
                    async () =>
                    {
                        var tasks = new List<Task>();

                        tasks.Add(mailAccount.ExecuteCommandsQueueAsync(ExecutionPriority.Foreground));
                        tasks.Add(mailAccount.SyncFolderClientToServerAsync(folderId, ExecutionPriority.Foreground));
                        if (archiveFolder != null)
                        {
                            tasks.Add(mailAccount.SyncFolderClientToServerAsync(archiveFolder.Id, ExecutionPriority.Foreground));
                        }

                        await Task.WhenAll(tasks);
                    }, (exc, op) => { }, "SyncClientToServer");
            }
        }
    }

    private void OnPreviousMessageExecuted()
    {

    }

    private void OnNextMessageExecuted()
    {

    }

    /// <summary>
    /// Checks if the message that this ViewModel represents still exists. If the message exists, then checks if
    /// the message is fully downloaded (contains the content of all its parts). If any of these checks fail the
    /// method will display an error dialog (if showErrorDialog is true) and return false; otherwise the method will
    /// return true.
    /// </summary>
    /// <param name="showErrorDialog">Display an error dialog when one of the checks fail.</param>
    /// <returns></returns>
    public async Task<bool> CheckMessageExistsAndFullyDownloaded(bool showErrorDialog)
    {
        // Passes when the account is missing or temporary, because both helper checks return true
        // in that case.
        var result = true;
        // Check if the message was downloaded in full and it didn't stay like this. This can happen when moving
        // emails to local archive
        if (!MessageExists())
        {
            if (showErrorDialog)
            {
                // Both failure dialogs use the same title; only the message text differs.
                var n = new Notification(OfficeStrings.OSM_ComposeMailMessageNotFullyDownloadedErrorTitle, 
                    OfficeStrings.OSM_MailMessageDoesNotExistErrorMessage);
                await ErrorDialogInteraction.RaiseAsync(n).ConfigureAwait(true);
            }
            result = false;
        }
        else if (!AllPartsHaveContent())
        {
            if (showErrorDialog)
            {
                var n = new Notification(OfficeStrings.OSM_ComposeMailMessageNotFullyDownloadedErrorTitle,
                    OfficeStrings.OSM_ComposeMailMessageNotFullyDownloadedErrorMessage);
                await ErrorDialogInteraction.RaiseAsync(n).ConfigureAwait(true);
            }
            result = false;
        }

        return result;
    }
    
    /// <summary>
    /// Same rule as the copy command.
    /// </summary>
    private bool OnSaveMessageCanExecute()
    {
        var mailAccount = application.GetAccount<IMailAccount>(Account);
        return !AccountRemoved && ((mailAccount != null && !mailAccount.IsTemp) || IsRfc822);
    }

    private void OnSaveMessageCommand()
    {
        OnSaveMessageCommandAsync().Forget(logger);
    }

    private class DownloadMessageResult
    {
        public bool IsUserCancelled { get; set; }
    }

    /// <summary>
    /// Requires the message's own account even for an attached message. The file dialog runs on the
    /// calling thread and only the stream copy moves to the thread pool. Any exception from the
    /// dialog or the copy is logged and its message text shown in the error dialog.
    /// </summary>
    private async Task OnSaveMessageCommandAsync()
    {
        var mailAccount = application.GetAccount<IMailAccount>(Account);
        if (mailAccount != null)
        {
            try
            {
                // A null path ends the command without writing anything.
                var fileName = new FileName(Subject, ".eml");
                var saveFilePath = inputOutputService.SaveFileDialog(
                    null, fileName.Name,  
                    OfficeStrings.OSM_SaveMailMessageAsTitle, null);

                if(saveFilePath != null)
                {
                    await Task.Run(async () => 
                    {
                        // An attached message is copied from its stored part content under
                        // Rfc822Account, and when that account is unset or not found no file is
                        // written; otherwise the MIME stream from the message's own account is
                        // copied.
                        if (IsRfc822)
                        {
                            Stream rfc822Stream = null;
                            try
                            {
                                var account = Rfc822Account != null ? application.GetAccount<IMailAccount>(Rfc822Account) : null;

                                if (account != null)
                                {
                                    // Value is read only in this branch, where IsRfc822 has
                                    // established that the part id is set.
                                    rfc822Stream = await account.MessageParts.GetContentStream((ulong)Rfc822MessagePartId.Value).ConfigureAwait(true);
                                    using (var targetStream = new FileStream(saveFilePath, FileMode.Create))
                                    {
                                        rfc822Stream.CopyTo(targetStream);
                                    }
                                }
                            }
                            finally
                            {
                                // The part stream is disposed in finally so it is released even if
                                // the copy throws; the MIME branch gets the same from its using
                                // blocks.
                                rfc822Stream?.Dispose();
                            }
                        }
                        else
                        {
                            using (var mimeStream = mailAccount.MailMessages.GetMimeMessageStream(Id))
                            {
                                using (var fileStream = new FileStream(saveFilePath, FileMode.Create))
                                {
                                    mimeStream.CopyTo(fileStream);
                                }
                            }
                        }
                    }).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);

                var n = new Notification(OfficeStrings.OSM_ErrorDialogCaption, ex.Message);
                await ErrorDialogInteraction.RaiseAsync(n).ConfigureAwait(true);
            }
        }
    }

    private async Task<Stream> GetContentStreamAsync(IMailAccount mailAccount, int messagePartId)
    {
        await mailAccount.DownloadMessagePartContentAsync((ulong)messagePartId, ExecutionPriority.Immediate).ConfigureAwait(true);
        return await mailAccount.MessageParts.GetContentStream((ulong)messagePartId).ConfigureAwait(true);
    }
    #endregion

    #region Event handlers

    private void MailMessagesDeletedHandler(object sender, MailMessagesDeleted args)
    {
        var deletedMessage = args.Messages?.Where(m => m.Id == Id).FirstOrDefault();
    }

    /// <summary>
    /// Only the entry whose Id matches this message is applied; a null item list or no match leaves
    /// the view model unchanged. Flags are applied before the folder.
    /// </summary>
    private void MailMessagesUpdatedHandler(object sender, MailMessagesModifications args)
    {
        var summary = args.Items?.Where(m => m.Id == this.Id).FirstOrDefault();
        if (summary != null)
        {
            SetFlagProperties(summary);
            UpdateFolder(summary);
        }
    }

    /// <summary>
    /// The OriginalFlags and ModifiedFlagsBits setters raise Unread and IsFlagged notifications
    /// only when a value actually differs.
    /// </summary>
    private void SetFlagProperties(IMailMessageSummaryLight mailSummary)
    {
        if (mailSummary != null)
        {
            OriginalFlags = mailSummary.OriginalFlags;
            ModifiedFlagsBits = mailSummary.ModifiedFlagsBits;
            IsImportant = mailSummary.Importance == MailImportance.High;
            IsLowImportance = mailSummary.Importance == MailImportance.Low;
            ClientFlags = mailSummary.ClientFlags;
        }
    }

    /// <summary>
    /// Acts only when the folder id changed and the new folder is found in the account; then id,
    /// attributes and flags are replaced together and commands re-queried, so Archive, for
    /// instance, turns off once the message lands in the archive folder.
    /// </summary>
    private void UpdateFolder(IMailMessageSummaryLight summary)
    {
        if (summary != null && FolderId != summary.FolderId)
        {
            var account = application.GetAccount<IMailAccount>(Account);
            if (account != null)
            {
                var folder = account?.Folders.GetFolder(summary.FolderId);
                if (folder != null)
                {
                    FolderId = folder.Id;
                    FolderAttributes = folder.FolderAttributes;
                    FolderFlags = folder.FolderFlags;

                    RaiseCanExecuteChangedForAllCommands();
                }
            }
        }
    }

    /// <summary>
    /// Only removal of this message's own account sets the flag, and nothing in this class clears
    /// it again.
    /// </summary>
    private void AccountRemoving(object sender, AccountEventArgs args)
    {
        if (Account != null && Account == args.Account)
        {
            AccountRemoved = true;
        }
    }

    #endregion



    #region IMailMessageSummaryLight

    private MailMessageFlags originalFlags;

    /// <summary>
    /// Notifies only on change, and also raises Unread and IsFlagged because their getters depend
    /// on CombinedFlags.
    /// </summary>
    public MailMessageFlags OriginalFlags
    {
        get { return originalFlags; }
        set
        {
            if (originalFlags != value)
            {
                originalFlags = value;
                RaisePropertyChanged(nameof(OriginalFlags));
                RaisePropertyChanged(nameof(Unread));
                RaisePropertyChanged(nameof(IsFlagged));
            }
        }
    }

    private int modifiedFlagsBits;

    /// <summary>
    /// Same notification pattern as OriginalFlags.
    /// </summary>
    public int ModifiedFlagsBits
    {
        get { return modifiedFlagsBits; }
        set
        {
            if (modifiedFlagsBits != value)
            {
                modifiedFlagsBits = value;
                RaisePropertyChanged(nameof(ModifiedFlagsBits));
                RaisePropertyChanged(nameof(Unread));
                RaisePropertyChanged(nameof(IsFlagged));
            }
        }
    }

    /// <summary>
    /// Computed from this instance by MailItemFlagsHelper on every read; nothing is cached.
    /// </summary>
    public MailMessageFlags CombinedFlags => MailItemFlagsHelper.CalculateCombinedFlags(this);

    #endregion

    /// <summary>
    /// True when Seen is absent from CombinedFlags. The setter inverts: true clears Seen and false
    /// sets it through MailMessageSummaryFlagsHelper acting on this instance, and it notifies on
    /// every assignment, even an unchanged one.
    /// </summary>
    public bool Unread
    {
        get => (CombinedFlags & MailMessageFlags.Seen) != MailMessageFlags.Seen;
        set
        {
            if (value)
            {
                MailMessageSummaryFlagsHelper.ClearFlags(this, MailMessageFlags.Seen);
            }
            else
            {
                MailMessageSummaryFlagsHelper.SetFlags(this, MailMessageFlags.Seen);
            }

            RaisePropertyChanged(nameof(Unread));
        }
    }

    /// <summary>
    /// Reads Flagged from CombinedFlags; after writing the bit and notifying, the setter calls
    /// FlaggedChanged.
    /// </summary>
    public bool IsFlagged
    {
        get => (CombinedFlags & MailMessageFlags.Flagged) == MailMessageFlags.Flagged;
        set
        {
            if (value)
            {
                MailMessageSummaryFlagsHelper.SetFlags(this, MailMessageFlags.Flagged);
            }
            else
            {
                MailMessageSummaryFlagsHelper.ClearFlags(this, MailMessageFlags.Flagged);
            }

            RaisePropertyChanged(nameof(IsFlagged));
            FlaggedChanged();
        }
    }

    /// <summary>
    /// Empty here; a derived class can override it to react after each IsFlagged assignment.
    /// </summary>
    protected virtual void FlaggedChanged()
    {
    }

    private bool isImportant;

    /// <summary>
    /// Notifies only when the value changes; IsLowImportance gets the same behaviour from
    /// SetProperty.
    /// </summary>
    public bool IsImportant
    {
        get { return isImportant; }
        set
        {
            if (value != isImportant)
            {
                isImportant = value;
                RaisePropertyChanged(nameof(IsImportant));
            }
        }
    }

    private bool isLowImportance;

    public bool IsLowImportance
    {
        get { return isLowImportance; }
        set { SetProperty(ref isLowImportance, value); }
    }

    /// <summary>
    /// Depends on Rfc822MessagePartId alone; Rfc822Account is not consulted.
    /// </summary>
    public bool IsRfc822
    {
        get
        {
            return Rfc822MessagePartId != null;
        }
    }

    /// <summary>
    /// Returns true without asking the store when the account is missing or temporary, so such
    /// messages count as existing.
    /// </summary>
    public bool MessageExists()
    {
        bool result = true;

        var mailAccount = application.GetAccount<IMailAccount>(Account);
        if (mailAccount != null && !mailAccount.IsTemp)
        {
            result = mailAccount.MailMessages.MessageExists(Id);
        }

        return result;
    }

    /// <summary>
    /// Loads the message with its parts and asks the part store whether every listed part id has
    /// content. Like MessageExists, it returns true for a missing or temporary account.
    /// </summary>
    public bool AllPartsHaveContent()
    {
        bool result = true;

        var mailAccount = application.GetAccount<IMailAccount>(Account);
        if (mailAccount != null && !mailAccount.IsTemp)
        {
            var messagePartIds = mailAccount.MailMessages.GetWithAddressesAndParts(Id)
                .MessageParts.Select(p => p.Id).ToList();

            result = mailAccount.MessageParts.AllPartsHaveContent(messagePartIds);
        }

        return result;
    }

    /// <summary>
    /// Reads None until a value has been set.
    /// </summary>
    public ClientFlags ClientFlags
    {
        get => PropertyHelper.Get(ClientFlags.None);
        set => PropertyHelper.Set(value);
    }

    /// <summary>
    /// Applies the change locally first, then persists the same masks by message id. Clear wins
    /// over set: a flag passed in both masks ends up off, since (x | f) &amp; ~f leaves f cleared.
    /// After account removal only the local value changes.
    /// </summary>
    public void UpdateClientFlags(ClientFlags flagsToSet, ClientFlags flagsToClear)
    {
        ClientFlags = (ClientFlags | flagsToSet) & ~flagsToClear;
        var mailAccount = application.GetAccount<IMailAccount>(Account);
        if (mailAccount != null && !AccountRemoved)
        {
            mailAccount.MailMessages.UpdateClientFlags(new[] { Id }, flagsToSet, flagsToClear);
        }
    }
}
