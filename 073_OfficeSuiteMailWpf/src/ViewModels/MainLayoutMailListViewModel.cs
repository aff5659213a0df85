/*
 * Drives the mail list pane of a WPF mail layout: it owns the current folder or search list view
 * model and forwards toolbar commands to it. Load chooses a folder or search folder and builds a
 * list view model through a factory. SetListViewModel and CreateMailListViewModel swap it in,
 * moving event handlers and selection bindings to the new list and disposing the old one.
 * Selection changes rebuild the reading-pane MailViewContext and re-evaluate command availability.
 * Reply, forward, edit, save, delete and print go through interaction requests that the view
 * answers with dialogs or windows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using QuareFen.Configuration;
using QuareFen.Wpf.Dialogs;
using MiraLor.Localization;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Bindings;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Utils;
using Prism.Commands;
using OfficeSuite.Localization;
using MailMessageFlags = OfficeSuite.Mail.Common.Enums.MailMessageFlags;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    /// <summary>
    /// Implements IConfirmable so that the ConfirmedDelegateCommand instances built in
    /// InstantiateCommands can be given this view model as their confirmation source.
    /// </summary>
    public class MainLayoutMailListViewModel : LayoutViewModelBase<MailListViewModels.MailListViewModelBase>, IConfirmable
    {
        /// <summary>
        /// Each factory takes the folder plus the current sort direction and sort type, so a list
        /// view model is built already sorted the way the folder last recorded.
        /// </summary>
        private readonly Func<SearchFolder, SortDirection, SortType, MailListViewModels.SearchFolderMailListViewModel> searchFolderMailListViewModelFactory;
        private readonly IMailApplication application;
        private readonly IJsonSettings<IOrganizerSettings> organizerSettings;
        private readonly Func<MailFolder, SortDirection, SortType, MailListViewModels.FolderMailListViewModel> folderMailListViewModelFactory;
        private readonly Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory;
        /// <summary>
        /// Used only by SaveSingleMessageAsync to show the save-file dialog.
        /// </summary>
        private readonly IInputOutputService? inputOutputService;
        private readonly Func<Account, AccountInfoViewModel> accountInfoViewModelFactory;
        /// <summary>
        /// Backing field for MailViewContext, which describes the message shown in the reading
        /// pane; it is null when nothing or a group is selected.
        /// </summary>
        private MailViewContext? mailViewContext;
        /// <summary>
        /// Backing field for AccountInfo, which is set only while an account root folder is loaded.
        /// </summary>
        private AccountInfoViewModel? accountInfo;
        /// <summary>
        /// Nearly every command delegates to the matching command on the current ListViewModel. The
        /// can-execute lambdas use "== true" or "?? false" so that a missing list or missing
        /// command reports false instead of null.
        /// </summary>
        protected override void InstantiateCommands()
        {
            // The commands built as ConfirmedDelegateCommand receive this view model as their
            // IConfirmable; they cover actions on the selection, which may include whole groups.
            MarkAsUnreadCommand = new ConfirmedDelegateCommand(logger, this, () => ListViewModel?.MarkAsUnreadCommand?.Execute(null), () => ListViewModel?.MarkAsUnreadCommand?.CanExecute(null) == true) { IsActive = true };
            MarkAsReadCommand = new ConfirmedDelegateCommand(logger, this, () => ListViewModel?.MarkAsReadCommand?.Execute(null), () => ListViewModel?.MarkAsReadCommand?.CanExecute(null) == true) { IsActive = true };
            ToggleReadCommand = new ConfirmedDelegateCommand(logger, this, () => ListViewModel?.ToggleReadCommand?.Execute(null), () => ListViewModel?.ToggleReadCommand?.CanExecute(null) == true) { IsActive = true };
            FlaggedChangedCommand = new ConfirmedDelegateCommand<MailMessageSummaryViewModel>(logger, this, mailMessage => ListViewModel?.SetUnsetMailMessageFlagCommand?.Execute(mailMessage), mailMessage => ListViewModel?.SetUnsetMailMessageFlagCommand?.CanExecute(mailMessage) == true) { IsActive = true };
            // Delete does not call the list's delete command directly. OnMailMessageDeleted
            // decides between moving the message and permanent deletion, and whether to ask first.
            MailMessageDeleteCommand = new ConfirmedDelegateCommand<MailMessageSummaryViewModel>(logger, this, mailMessage => OnMailMessageDeleted(mailMessage, false), mailMessage => ListViewModel?.DeleteMailMessagesCommand?.CanExecute(mailMessage) == true) { IsActive = true };
            MailMessagePermanentDeleteCommand = new ConfirmedDelegateCommand<MailMessageSummaryViewModel>(logger, this, mailMessage => OnMailMessageDeleted(mailMessage, true), mailMessage => ListViewModel?.DeletePernamentMailMessagesCommand?.CanExecute(mailMessage) == true) { IsActive = true };
            MailMessageArchivedCommand = new ConfirmedDelegateCommand<MailMessageSummaryViewModel>(logger, this, mailMessage => ListViewModel?.ArchiveSelectedMailMessagesCommand.Execute(mailMessage), mailMessage => ListViewModel?.ArchiveSelectedMailMessagesCommand.CanExecute(mailMessage) ?? false) { IsActive = true };
            MailMessageSendCommand = new DelegateCommand(() => ListViewModel?.MailMessageSendCommand?.Execute(null), () => ListViewModel?.MailMessageSendCommand?.CanExecute(null) == true) { IsActive = true };
            // StartMailComposition is asynchronous, so its task is handed to Forget with the
            // logger instead of being awaited by the command.
            MailMessageReplyCommand = new DelegateCommand(() => StartMailComposition(MailComposeType.Reply).Forget(logger), () => StartMailCompositionCanExecute(MailComposeType.Reply)) { IsActive = true };
            MailMessageReplyAllCommand = new DelegateCommand(() => StartMailComposition(MailComposeType.ReplyAll).Forget(logger), () => StartMailCompositionCanExecute(MailComposeType.ReplyAll)) { IsActive = true };
            MailMessageForwardCommand = new DelegateCommand(() => StartMailComposition(MailComposeType.Forward).Forget(logger), () => StartMailCompositionCanExecute(MailComposeType.Forward)) { IsActive = true };
            // Edit uses MailComposeType.Draft; for a selected message that is not a draft,
            // StartMailComposition opens it in a viewer window instead.
            MailMessageEditCommand = new DelegateCommand(() => StartMailComposition(MailComposeType.Draft).Forget(logger), () => StartMailCompositionCanExecute(MailComposeType.Draft)) { IsActive = true };
            MailMessageMoveToJunkCommand = new ConfirmedDelegateCommand(logger, this, () => ListViewModel?.MoveToJunkCommand.Execute(null), () => ListViewModel?.MoveToJunkCommand.CanExecute(null) ?? false) { IsActive = true };
            MailMessageMoveToInboxCommand = new ConfirmedDelegateCommand(logger, this, () => ListViewModel?.MoveToInboxCommand.Execute(null), () => ListViewModel?.MoveToInboxCommand.CanExecute(null) ?? false) { IsActive = true };
            MailMessageNotJunkCommand = new ConfirmedDelegateCommand(logger, this, () => ListViewModel?.NotJunkCommand.Execute(null), () => ListViewModel?.NotJunkCommand.CanExecute(null) ?? false) { IsActive = true };
            // The false argument is passed both to CanExecute here and to Execute in
            // MailMessageDeleteAllExecuted, so availability is checked with the same argument that
            // is later used.
            MailMessageDeleteAllCommand = new DelegateCommand(MailMessageDeleteAllExecuted, () => ListViewModel?.DeleteAllMailMessagesCommand.CanExecute(false) ?? false) { IsActive = true };
            MailMessageArchiveAllCommand = new DelegateCommand(() => ListViewModel?.ArchiveAllMailMessagesCommand.Execute(null), () => ListViewModel?.ArchiveAllMailMessagesCommand.CanExecute(null) ?? false) { IsActive = true };
            MailMessageMarkReadAllCommand = new DelegateCommand(OnMailMessageMarkReadAllExecuted, () => ListViewModel?.MarkAllAsReadCommand.CanExecute(null) ?? false) { IsActive = true };
            // Save and Download-and-save share one can-execute rule. Save uses the local cache,
            // while DownloadAndSave passes useLocalCache false and also goes through the
            // confirmation source.
            SaveMessagesCommand = new DelegateCommand(OnSaveMailMessagesExecuted, OnSaveMailMessagesCanExecute);
            DownloadAndSaveCommand = new ConfirmedDelegateCommand(logger, this, OnDownloadAndSaveMailMessagesExecuted, OnSaveMailMessagesCanExecute);
            PrintCommand = new DelegateCommand(OnPrintExecuted, OnPrintCanExecute) { IsActive = true };

            // The base commands are created after this class's commands, and they are included in
            // the RaiseCanExecuteChanged override below.
            base.InstantiateCommands();
        }

        /// <summary>
        /// Requires at least one selected message and no selected group. A null list or selection
        /// makes both comparisons false, so the command is disabled.
        /// </summary>
        private bool OnSaveMailMessagesCanExecute()
        {
            return ListViewModel?.SelectionInfo?.HasSelectedMailMessages == true && ListViewModel?.SelectionInfo?.HasSelectedGroups == false;
        }

        public MainLayoutMailListViewModel(IMailApplication application, IDispatcher dispatcher, ILogger logger, ILocalization localization, ITimeChangedService timeChangedService, IJsonSettings<IOrganizerSettings> organizerSettings, Func<MailFolder, SortDirection, SortType, MailListViewModels.FolderMailListViewModel> folderMailListViewModelFactory, Func<SearchFolder, SortDirection, SortType, MailListViewModels.SearchFolderMailListViewModel> searchFolderMailListViewModelFactory, Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory, IInputOutputService inputOutputService, Func<Account, AccountInfoViewModel> accountInfoViewModelFactory)
            : base(dispatcher, logger, localization, timeChangedService)
        {
            // Fields are assigned before InstantiateCommands runs, so every command exists by the
            // time the constructor finishes.
            this.folderMailListViewModelFactory = folderMailListViewModelFactory;
            this.searchFolderMailListViewModelFactory = searchFolderMailListViewModelFactory;
            this.application = application;
            this.organizerSettings = organizerSettings;
            this.mailMessageViewModelFactory = mailMessageViewModelFactory;
            this.inputOutputService = inputOutputService;
            this.accountInfoViewModelFactory = accountInfoViewModelFactory;

            // Commands must exist before the AccountRemoving handler is attached, because that
            // handler calls RaiseCanExecuteChanged on three of them with the null-forgiving
            // operator.
            InstantiateCommands();


            // WeakEventManager keeps only a weak reference to this handler, so the application's
            // AccountRemoving event does not by itself keep this view model alive.
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, "AccountRemoving", MailApplication_AccountRemoving);
        }

        /// <summary>
        /// Selects every item first and then runs the list's mark-all-as-read command, so the
        /// selection is changed before the command executes.
        /// </summary>
        private void OnMailMessageMarkReadAllExecuted()
        {
            if (ListViewModel != null)
            {
                SelectAll();
                ListViewModel?.MarkAllAsReadCommand.Execute(null);
            }
        }

        /// <summary>
        /// Bypasses the local cache, so the list view model is asked to save the selected messages
        /// with useLocalCache false.
        /// </summary>
        private void OnDownloadAndSaveMailMessagesExecuted()
        {
            SaveMailMessagesExecutedAsync(useLocalCache: false, CancellationToken.None).Forget(logger);
        }

        /// <summary>
        /// Chooses between two save paths. One selected non-group item goes to a single .eml file
        /// picked by the user, and any other selection goes into a folder the user picks.
        /// </summary>
        private void OnSaveMailMessagesExecuted()
        {
            if (ListViewModel?.SelectionInfo?.IsSingleSelection == true && ListViewModel?.SelectionInfo?.SelectedItem?.IsGroup == false)
            {
                SaveSingleMessageAsync(ListViewModel.SelectionInfo.SelectedItem).Forget(logger);
            }
            else
            {
                SaveMailMessagesExecutedAsync(useLocalCache: true, CancellationToken.None).Forget(logger);
            }
        }

        /// <summary>
        /// Asks for a destination folder first; if the dialog returns anything other than OK,
        /// nothing is saved. Only IO and access errors are caught and shown as a dialog with the
        /// exception message; any other exception propagates to the caller's Forget.
        /// </summary>
        private async Task SaveMailMessagesExecutedAsync(bool useLocalCache, CancellationToken cancellationToken)
        {
            var openFolderDialogResult = await OpenFolderDialogInteraction.RaiseAsync(localization.Localize(StringId.OSM_SelectDestinationFolder));
            if (openFolderDialogResult.Result == MessageBoxResult.OK)
            {
                try
                {
                    // The folder path comes from the dialog's Data, which is taken as non-null
                    // once the result is OK.
                    await ListViewModel?.SaveSelectedMailMessagesAsync(openFolderDialogResult.Data!, useLocalCache, cancellationToken);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    var messageBoxNotification = new Notification(localization.Localize(StringId.OSM_SaveMailMessageErrorDialogTitle), e.Message);
                    await NotificationDialogInteraction.RaiseAsync(messageBoxNotification);
                }
            }
        }

        /// <summary>
        /// Saves the raw MIME stream of one message to a file the user chooses. If the account for
        /// the message cannot be found, the method returns without showing a dialog.
        /// </summary>
        private async Task SaveSingleMessageAsync(MailMessageSummaryViewModel viewModel)
        {
            var account = application.GetAccount<IMailAccount>(viewModel.Account);
            if (account != null)
            {
                try
                {
                    // The proposed file name is built from the subject with an .eml extension and
                    // offered as the default name in the save dialog.
                    var fileName = new FileName(viewModel.Subject, ".eml");
                    var saveFilePath = inputOutputService.SaveFileDialog(directory: null,
                                                                        currentFileName: fileName.Name,
                                                                        title: localization.Localize(StringId.OSM_SaveMailMessageAsTitle),
                                                                        extensions: null);
                    // A null path means the save dialog was cancelled, so no file is written.
                    if (saveFilePath != null)
                    {
                        // The stream copy runs on a thread-pool thread through Task.Run, so the UI
                        // thread is not blocked while the message is written.
                        await Task.Run(() =>
                        {
                            using (var stream = account.MailMessages.GetMimeMessageStream(viewModel.Id))
                            using (var fileStream = new FileStream(saveFilePath, FileMode.Create))
                            {
                                stream.CopyTo(fileStream);
                            }
                        });
                    }
                }
                catch (Exception e)
                {
                    logger.LogException(e);

                    var messageBoxNotification = new Notification(localization.Localize(StringId.OSM_ErrorDialogCaption), e.Message);
                    await NotificationDialogInteraction.RaiseAsync(messageBoxNotification);
                }
            }
        }

        /// <summary>
        /// When the removed account owns the loaded folder or search, the three all-item commands
        /// are re-evaluated, since they are not raised by RaiseCanExecuteChanged. Refresh is called
        /// for every removed account, not only for a matching one.
        /// </summary>
        private void MailApplication_AccountRemoving(object? sender, AccountEventArgs e)
        {
            if (accountItem?.Account == e.Account)
            {
                MailMessageDeleteAllCommand!.RaiseCanExecuteChanged();
                MailMessageArchiveAllCommand!.RaiseCanExecuteChanged();
                MailMessageMarkReadAllCommand!.RaiseCanExecuteChanged();
            }

            Refresh();
        }

        public DelegateCommand? MarkAsUnreadCommand { get; set; }
        public DelegateCommand? MarkAsReadCommand { get; set; }
        public DelegateCommand? ToggleReadCommand { get; set; }
        public DelegateCommand<MailMessageSummaryViewModel>? MailMessageDeleteCommand { get; set; }
        public DelegateCommand<MailMessageSummaryViewModel>? MailMessagePermanentDeleteCommand { get; set; }
        public DelegateCommand<MailMessageSummaryViewModel>? MailMessageArchivedCommand { get; set; }
        public DelegateCommand? MailMessageDeleteAllCommand { get; set; }
        public DelegateCommand? MailMessageArchiveAllCommand { get; set; }
        public DelegateCommand? MailMessageMarkReadAllCommand { get; set; }
        public DelegateCommand<MailMessageSummaryViewModel>? FlaggedChangedCommand { get; set; }
        public DelegateCommand? MailMessageSendCommand { get; set; }
        public DelegateCommand? MailMessageReplyCommand { get; set; }
        public DelegateCommand? MailMessageReplyAllCommand { get; set; }
        public DelegateCommand? MailMessageForwardCommand { get; set; }
        public DelegateCommand? MailMessageEditCommand { get; set; }
        public DelegateCommand? MailMessageMoveToJunkCommand { get; set; }
        public DelegateCommand? MailMessageMoveToInboxCommand { get; set; }
        public DelegateCommand? MailMessageNotJunkCommand { get; set; }
        public DelegateCommand? SaveMessagesCommand { get; set; }
        public DelegateCommand? DownloadAndSaveCommand { get; set; }
        public DelegateCommand? PrintCommand { get; set; }

        /// <summary>
        /// Delete All asks for confirmation only when ShouldShowPernamentDeleteConfirmation is
        /// true, that is, in Trash with prompting on or in Outbox; otherwise it runs at once.
        /// </summary>
        private void MailMessageDeleteAllExecuted()
        {
            if (ShouldShowPernamentDeleteConfirmation)
            {
                ShowPermanentDeleteConfirmation(() => ListViewModel?.DeleteAllMailMessagesCommand.Execute(false)).Forget(logger);
            }
            else
            {
                ListViewModel?.DeleteAllMailMessagesCommand.Execute(false);
            }
        }

        /// <summary>
        /// The checkbox is applied before the OK check, so ticking "don't ask again" turns
        /// prompting off even if the user cancels. The action runs only on OK.
        /// </summary>
        private async Task ShowPermanentDeleteConfirmation(Action confirmAction)
        {
            var notification = new Notification(localization.Localize(StringId.OSM_ConfirmPermanentDeleteTitle), localization.Localize(StringId.OSM_ConfirmPermanentDeleteMessage));
            var result = await ConfirmationPermanentDeleteInteraction.RaiseAsync(notification);
            if (result.CheckboxChecked)
            {
                // Persists through organizerSettings.Open; afterwards the ReadOnly view is read by
                // OnMailMessageDeleted and ShouldShowPernamentDeleteConfirmation.
                organizerSettings.Open(settings => settings.GeneralSettings.PromptForConfirmPermanentDeleteOfMessage = false);
            }

            if (result.MessageBoxResult == MessageBoxResult.OK)
            {
                confirmAction();
            }
        }

        /// <summary>
        /// Answered by the view with a checkbox message box when a command is about to act on
        /// selected groups.
        /// </summary>
        public InteractionRequest<Notification, CheckboxMessageBoxDialogResult> ConfirmGroupItemCommandInteraction { get; } = new InteractionRequest<Notification, CheckboxMessageBoxDialogResult>();

        /// <summary>
        /// Returns true without a dialog unless groups are selected and group confirmation is still
        /// enabled. On OK it returns true, and a ticked checkbox disables future group prompts; any
        /// other result returns false.
        /// </summary>
        public async Task<bool> AskForConfirmation()
        {
            bool isConfirmed = true;
            if (ListViewModel.SelectionInfo.HasSelectedGroups && !application.Settings.DisableConfirmationForCommandExecutionOnGroupItems)
            {
                // The notification argument is default, which is null for this reference type, so
                // the dialog's text comes from the view side.
                var result = await ConfirmGroupItemCommandInteraction.RaiseAsync(default);
                if (result.MessageBoxResult == MessageBoxResult.OK)
                {
                    if (result.CheckboxChecked)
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

        public InteractionRequest<Notification, MessageBoxResult> NotificationDialogInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();
        public InteractionRequest<Notification, CheckboxMessageBoxDialogResult> ConfirmationPermanentDeleteInteraction { get; } = new InteractionRequest<Notification, CheckboxMessageBoxDialogResult>();
        public InteractionRequest<Notification, OpenMailViewerWindowNotification> OpenMailViewerWindowInteraction { get; } = new InteractionRequest<Notification, OpenMailViewerWindowNotification>();
        /// <summary>
        /// The bool result reports whether the compose window accepted the request;
        /// StartMailComposition uses it to mark a replied message as read or to show the
        /// cannot-reply message.
        /// </summary>
        public InteractionRequest<object, bool> OpenComposeEmailWindowInteraction { get; } = new InteractionRequest<object, bool>();
        public InteractionRequest<string, DialogResult<string>> OpenFolderDialogInteraction { get; } = new InteractionRequest<string, DialogResult<string>>();
        public InteractionRequest PrintInteractionRequest { get; } = new InteractionRequest();

        /// <summary>
        /// Handles three cases in order. A forward of several messages opens a new mail that
        /// carries them all. Reply, reply-all, a single forward, or editing a real draft opens a
        /// follow-up compose window. Anything else, such as Edit on a non-draft, opens the message
        /// in a viewer. Exceptions are logged and not rethrown.
        /// </summary>
        private async Task StartMailComposition(MailComposeType mailComposeType)
        {
            try
            {
                var mailMessage = ListViewModel?.SelectionInfo?.SelectedItem;
                if (mailMessage == null)
                {
                    return;
                }

                if (mailComposeType == MailComposeType.Forward)
                {
                    // Multi-message forward, for example three messages in two groups: the first
                    // non-draft message supplies the source account, and all three become
                    // Rfc822Messages in a new mail.
                    if ((ListViewModel?.SelectionInfo?.MailMessages?.HasMoreThanOne() ?? false))
                    {
                        mailMessage = ListViewModel?.SelectionInfo?.MailMessages?.FirstOrDefault(x => !x.IsDraft);
                        if (mailMessage == null)
                        {
                            return;
                        }

                        var account = application.GetAccount<IMailAccount>(mailMessage.Account);
                        if (account == null)
                        {
                            return;
                        }

                        // The From address is the account's own display name and mail address,
                        // taken from the account that owns the first non-draft selected message.
                        var senderAddress = new MailMessageSummaryAddress
                        {
                            Name = account.DisplayName,
                            Address = account.MailAddress,
                            Type = Mail.Common.Enums.MailMessageSummaryAddressTypes.From
                        };

                        var messages = new List<AccountItem>();
                        // Messages are collected from MailMessageGroups rather than from
                        // MailMessages, so each message inside a selected group is included.
                        foreach (var group in ListViewModel.SelectionInfo.MailMessageGroups)
                        {
                            foreach (var message in group)
                            {
                                messages.Add(new AccountItem(message.Account, message.Id));
                            }
                        }

                        await OpenComposeEmailWindowInteraction.RaiseAsync(new ComposeNewMailNotification()
                        {
                            SourceAccount = mailMessage.Account,
                            MailMessageDataContext = new MailMessageDataContext()
                            {
                                From = new List<MailMessageSummaryAddress> { senderAddress },
                                Rfc822Messages = messages
                            }
                        });

                        return;
                    }
                }

                // The Draft branch is taken only when the message carries the Draft flag; a
                // non-draft under Edit falls through to the viewer at the end.
                if (mailComposeType == MailComposeType.Reply
                    || mailComposeType == MailComposeType.ReplyAll
                    || mailComposeType == MailComposeType.Forward
                    || (mailComposeType == MailComposeType.Draft && mailMessage.CombinedFlags.HasFlag(MailMessageFlags.Draft)))
                {
                    // A group selected for a single forward is replaced by the first selected
                    // message, because a group has no message of its own to forward.
                    if (mailComposeType == MailComposeType.Forward && mailMessage.IsGroup)
                    {
                        mailMessage = ListViewModel?.SelectionInfo?.MailMessages.FirstOrDefault();
                    }

                    if (mailMessage == null)
                    {
                        return;
                    }

                    var accepted = await OpenComposeEmailWindowInteraction.RaiseAsync(new ComposeFollowUpMailNotification()
                    {
                        MailComposeType = mailComposeType,
                        MessageId = mailMessage.Id,
                        Account = mailMessage.Account,
                        SourceAccount = mailMessage.Account
                    });

                    // After an accepted follow-up, the source message gets the Read flag on its
                    // account; if the account is gone, that step is skipped.
                    if (accepted)
                    {
                        var account = application.GetAccount<IMailAccount>(mailMessage.Account);
                        if (account != null)
                        {
                            await account.ModifyFlags(new IMailMessageSummaryLight[] { mailMessage }, MailMessageFlags.Read, FlagOperation.AddFlag);
                        }
                    }
                    else
                    {
                        var notification = new Notification(localization.Localize(Localization.StringId.OSM_CannotReplyCaption),
                                                            localization.Localize(Localization.StringId.OSM_CannotReplyMesssage));

                        await NotificationDialogInteraction.RaiseAsync(notification);
                    }

                    return;
                }

                // The viewer request is not awaited; its task goes to Forget, so this method ends
                // as soon as the window is requested.
                OpenMailViewerWindowInteraction.RaiseAsync(new OpenMailViewerWindowNotification()
                {
                    MailViewContext = new MailViewContext()
                    {
                        SourceAccount = mailMessage.Account,
                        MailMessage = mailMessageViewModelFactory(mailMessage)
                    }
                }).Forget(logger);
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// Maps each compose type to its own rule; any other type returns false.
        /// </summary>
        private bool StartMailCompositionCanExecute(MailComposeType mailComposeType)
        {
            var result = false;

            if (mailComposeType == MailComposeType.Forward)
            {
                result = StartForwardCompositionCanExecute();
            }
            else if (mailComposeType == MailComposeType.Reply || mailComposeType == MailComposeType.ReplyAll)
            {
                result = StartReplyReplyAllCompositionCanExecute();
            }
            else if (mailComposeType == MailComposeType.Draft)
            {
                result = StartDraftCompositionCanExecute();
            }

            return result;
        }

        /// <summary>
        /// Forward is allowed when any selected message is not a draft, including several messages
        /// or messages inside groups.
        /// </summary>
        private bool StartForwardCompositionCanExecute()
        {
            var result = false;
            if ((ListViewModel?.SelectionInfo?.MailMessages ?? Enumerable.Empty<MailMessageSummaryViewModel>()).Any(x => !x.IsDraft))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Reply and reply-all need exactly one selected message, no groups, and a selected item
        /// that is neither a group nor a draft.
        /// </summary>
        private bool StartReplyReplyAllCompositionCanExecute()
        {
            bool result = false;
            if (ListViewModel?.SelectionInfo?.HasSelectedGroups == false)
            {
                if (ListViewModel?.SelectionInfo?.MailMessages?.HasSingle() == true)
                {
                    var selectedItem = ListViewModel?.SelectionInfo?.SelectedItem;
                    if (selectedItem?.IsGroup == false
                        && !selectedItem.IsDraft)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Edit only needs one selected message and no groups; a draft check is left to
        /// StartMailComposition, which opens non-drafts in the viewer.
        /// </summary>
        private bool StartDraftCompositionCanExecute()
        {
            if (ListViewModel?.SelectionInfo?.HasSelectedGroups == false)
            {
                return ListViewModel?.SelectionInfo?.MailMessages?.HasSingle() == true;
            }

            return false;
        }

        /// <summary>
        /// Permanent deletion happens on an explicit permanent delete or on any delete inside
        /// Trash; elsewhere a plain delete uses the list's normal delete command.
        /// </summary>
        private void OnMailMessageDeleted(MailMessageSummaryViewModel message, bool permanentDelete)
        {
            if (permanentDelete || IsTrashFolder)
            {
                // For example, a permanent delete in Inbox with prompting on asks first, and one
                // in Outbox asks even with prompting off; with prompting off in Trash it deletes
                // at once.
                if (organizerSettings.ReadOnly.GeneralSettings.PromptForConfirmPermanentDeleteOfMessage ||
                    ShouldShowPernamentDeleteConfirmation)
                {
                    ShowPermanentDeleteConfirmation(() => ListViewModel?.DeletePernamentMailMessagesCommand.Execute(message)).Forget(logger);
                }
                else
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
        /// True in Trash only while prompting is enabled, and always true in Outbox. A search list
        /// is neither, so only the setting decides there.
        /// </summary>
        private bool ShouldShowPernamentDeleteConfirmation
        {
            get
            {
                return (organizerSettings.ReadOnly.GeneralSettings.PromptForConfirmPermanentDeleteOfMessage
                    && IsTrashFolder)
                    || IsOutboxFolder;
            }
        }

        /// <summary>
        /// Only a folder list can be Trash; a search list or no list gives false.
        /// </summary>
        private bool IsTrashFolder
        {
            get
            {
                if (ListViewModel is MailListViewModels.FolderMailListViewModel folderViewModel)
                {
                    return folderViewModel.FolderOptions.HasFlag(FolderOptions.Trash);
                }

                return false;
            }
        }

        /// <summary>
        /// Same test as IsTrashFolder, but for the Outbox folder option.
        /// </summary>
        private bool IsOutboxFolder
        {
            get
            {
                if (ListViewModel is MailListViewModels.FolderMailListViewModel folderViewModel)
                {
                    return folderViewModel.FolderOptions.HasFlag(FolderOptions.Outbox);
                }

                return false;
            }
        }

        /// <summary>
        /// The Delete All, Archive All and Mark All Read commands are not raised here. They are
        /// refreshed on list or account changes.
        /// </summary>
        protected override void RaiseCanExecuteChanged()
        {
            MarkAsUnreadCommand!.RaiseCanExecuteChanged();
            MarkAsReadCommand!.RaiseCanExecuteChanged();
            ToggleReadCommand!.RaiseCanExecuteChanged();
            FlaggedChangedCommand!.RaiseCanExecuteChanged();
            MailMessageDeleteCommand!.RaiseCanExecuteChanged();
            MailMessagePermanentDeleteCommand!.RaiseCanExecuteChanged();
            MailMessageArchivedCommand!.RaiseCanExecuteChanged();
            MailMessageSendCommand!.RaiseCanExecuteChanged();
            MailMessageReplyCommand!.RaiseCanExecuteChanged();
            MailMessageReplyAllCommand!.RaiseCanExecuteChanged();
            MailMessageForwardCommand!.RaiseCanExecuteChanged();
            MailMessageEditCommand!.RaiseCanExecuteChanged();
            MailMessageMoveToJunkCommand!.RaiseCanExecuteChanged();
            MailMessageMoveToInboxCommand!.RaiseCanExecuteChanged();
            MailMessageNotJunkCommand!.RaiseCanExecuteChanged();
            // The sort commands and their state come from the base class; they are refreshed here
            // together with this class's commands.
            SortByCommand!.RaiseCanExecuteChanged();
            ChangeSortDirectionCommand!.RaiseCanExecuteChanged();
            PrintCommand!.RaiseCanExecuteChanged();
            SaveMessagesCommand!.RaiseCanExecuteChanged();
            DownloadAndSaveCommand!.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Rebuilds the list only when a different folder, or null, is passed. For the same folder
        /// it restores the message recorded in InitialSelectedMessageId, when that is above zero.
        /// </summary>
        public void Load(MailFolder mailFolder)
        {
            try
            {
                // The flag is cleared in finally, so it is reset even when building the list
                // throws.
                deferDisplayOptionsRefresh = true;
                if (mailFolder == null || !mailFolder.Equals(accountItem))
                {
                    accountItem = mailFolder;
                    if (accountItem != null)
                    {
                        // Sort and filter settings are taken from the folder before the factory
                        // runs, so the new list starts with the folder's saved settings.
                        SortType = accountItem.SortType;
                        SortDirection = accountItem.SortDirection;
                        FilterColumns = accountItem.FilterColumns;
                    }

                    if (mailFolder != null)
                    {
                        // The lambda reads accountItem, SortDirection and SortType each time it
                        // runs, so running refreshAction again after a sort change builds a list
                        // with the new order.
                        refreshAction = () => CreateMailListViewModel(folderMailListViewModelFactory(accountItem as MailFolder, SortDirection, SortType));
                    }
                    else
                    {
                        refreshAction = () => CreateMailListViewModel(null);
                    }

                    // The stored action also runs at once to create the first list for this
                    // folder.
                    refreshAction();
                }
                else if (mailFolder != null && mailFolder.InitialSelectedMessageId > 0)
                {
                    // A message is matched on both account and id, so equal ids from different
                    // accounts are not confused.
                    var mailMessage = ListViewModel?.Items?.FirstOrDefault(x => x.Account == mailFolder.Account && x.Id == mailFolder.InitialSelectedMessageId);
                    if (mailMessage != null)
                    {
                        ListViewModel!.SelectionInfo.SelectedItem = mailMessage;
                    }
                }

                // Account information is shown only for an account root folder and cleared for
                // every other folder and for null.
                if (mailFolder?.IsAccountRoot ?? false)
                {
                    AccountInfo = accountInfoViewModelFactory(mailFolder.Account);
                }
                else
                {
                    AccountInfo = null;
                }
            }
            finally
            {
                deferDisplayOptionsRefresh = false;
            }
        }

        /// <summary>
        /// Always rebuilds the list, without the same-item check that Load(MailFolder) makes, and
        /// clears the account information.
        /// </summary>
        public void Load(SearchFolder searchFolder)
        {
            AccountInfo = null;
            accountItem = searchFolder;
            SortType = accountItem.SortType;
            SortDirection = accountItem.SortDirection;
            FilterColumns = accountItem.FilterColumns;
            refreshAction = () => CreateMailListViewModel(searchFolderMailListViewModelFactory(accountItem as SearchFolder, SortDirection, SortType));
            refreshAction();
        }

        /// <summary>
        /// Re-evaluates commands through the dispatcher instead of inline, then records the
        /// selected id in the folder. The id is 0 when nothing is selected, which Load(MailFolder)
        /// treats as no message to restore.
        /// </summary>
        private void SelectionInfo_SelectionChanged(object? sender, EventArgs e)
        {
            dispatcher.InvokeAsync(RaiseCanExecuteChanged);

            if (accountItem is MailFolder mailFolder)
            {
                mailFolder.InitialSelectedMessageId = ListViewModel?.SelectionInfo?.SelectedItem?.Id ?? 0;
            }
        }

        /// <summary>
        /// Handlers are attached only after SetListViewModel has detached them from the old list
        /// and stored the new one. A null view model just clears the list.
        /// </summary>
        private void CreateMailListViewModel(MailListViewModels.MailListViewModelBase? viewModel)
        {
            SetListViewModel(viewModel);

            if (ListViewModel != null)
            {
                ListViewModel.InvalidationRequired += CalendarListViewModel_InvalidationRequired;
                ListViewModel.SelectionInfo.SelectionChanged += SelectionInfo_SelectionChanged;
                ListViewModel.CountChanged += CalendarListViewModel_CountChanged;
            }

            // Runs even when the list becomes null, so every command can drop to disabled.
            dispatcher.InvokeAsync(RaiseCanExecuteChanged);
        }

        /// <summary>
        /// Replacing the list detaches the three handlers from the old one and disposes it; passing
        /// the same instance does nothing. For a new non-null list the view and selection bindings
        /// are built, and the three all-item commands plus Count are refreshed.
        /// </summary>
        protected override void SetListViewModel(MailListViewModels.MailListViewModelBase? value)
        {
            if (listViewModel != value)
            {
                if (listViewModel != null)
                {
                    listViewModel.InvalidationRequired -= CalendarListViewModel_InvalidationRequired;
                    listViewModel.SelectionInfo.SelectionChanged -= SelectionInfo_SelectionChanged;
                    listViewModel.CountChanged -= CalendarListViewModel_CountChanged;
                    listViewModel.Dispose();
                }

                SetProperty(ref listViewModel, value);
                if (ListViewModel != null)
                {
                    CreateView();
                    AttachMailListViewModelBindings(ListViewModel);
                    MailMessageDeleteAllCommand!.RaiseCanExecuteChanged();
                    MailMessageArchiveAllCommand!.RaiseCanExecuteChanged();
                    MailMessageMarkReadAllCommand!.RaiseCanExecuteChanged();
                    RaisePropertyChanged(nameof(Count));
                }
            }
        }

        public MailViewContext? MailViewContext
        {
            get
            { 
                return mailViewContext;
            }
            set 
            {
                SetProperty(ref mailViewContext, value);
            }
        }

        public AccountInfoViewModel? AccountInfo
        {
            get
            {
                return accountInfo;
            }
            set
            {
                SetProperty(ref accountInfo, value);
            }
        }

        /// <summary>
        /// The action shows the selected message in the reading pane; for a group, or for no
        /// selection, the pane context is cleared. Commands are re-evaluated in both cases.
        /// </summary>
        Action<MailMessageSummaryViewModel?> GetCommandAction(bool executeDelayedSetAsSeen)
        {
            return selectedItem =>
            {
                if (selectedItem?.IsGroup == false)
                {
                    MailViewContext = new MailViewContext()
                    {
                        SourceAccount =  selectedItem?.Account,
                        MailMessage = selectedItem != null ? mailMessageViewModelFactory(selectedItem) : null,
                        ExecuteDelayedSetAsSeen = executeDelayedSetAsSeen,
                        Highlights = ListViewModel.Highlights
                    };
                }
                else
                {
                    MailViewContext = null;
                }

                RaiseCanExecuteChanged();
            };
        }

        /// <summary>
        /// Bindings from the previous list are detached and removed from the shared bindings
        /// collection first, so selections on an old list stop updating the reading pane.
        /// </summary>
        private void AttachMailListViewModelBindings(MailListViewModels.MailListViewModelBase viewModel)
        {
            listViewModelBindings.ForEach(binding =>
            {
                binding.Detach();
                bindings.Remove(binding);
            });

            listViewModelBindings = new List<IBinding>();
            // Later selection changes pass executeDelayedSetAsSeen true to the reading-pane
            // context.
            var binding = viewModel.SelectionInfo
                .BindProperty(m => m.SelectedItem)
                .ToCommand(selectedItem => GetCommandAction(true).Invoke(selectedItem));

            // The selection that already exists is shown once immediately, with
            // executeDelayedSetAsSeen false.
            GetCommandAction(false).Invoke(viewModel.SelectionInfo.SelectedItem);

            bindings.Add(binding);
            listViewModelBindings.Add(binding);
        }

        /// <summary>
        /// Search for a search-folder list; any other list, or no list, counts as Folder.
        /// </summary>
        public MailListMode Mode
        {
            get
            {
                return ListViewModel is MailListViewModels.SearchFolderMailListViewModel ? MailListMode.Search : MailListMode.Folder;
            }
        }

        private void OnPrintExecuted()
        {
            PrintInteractionRequest.RaiseAsync().Forget(logger);
        }

        /// <summary>
        /// Printing needs exactly one selected message and no groups, the same rule as editing.
        /// </summary>
        private bool OnPrintCanExecute()
        {
            return ListViewModel?.SelectionInfo?.HasSelectedGroups == false
                && ListViewModel?.SelectionInfo?.MailMessages?.HasSingle() == true;
        }
    }
}
