/*
 * Backs the mail compose window. It loads a composition context into an editable message and
 * mirrors recipient, subject, importance and attachment edits into an IMailMessageComposition. It
 * then saves or sends that message through a temp updater and a draft updater. Loading starts when
 * Context is assigned, and once both the load has finished and the editor reports it is
 * initialized, the working data is persisted and a timer-driven auto saver starts. Manual save,
 * auto save and send all go through SaveMessageAsync, serialized by one semaphore, and change
 * detection compares the current state with snapshots taken at the last draft and temp saves.
 * Attachments from files, clipboard images, dropped or pasted mails and existing message parts all
 * pass through common size checks before being added.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.TagManager.Configurations;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using MiraLor.Commands;
using OfficeSuite.Cef;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Collections;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.MailComposition;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Core.Services;
using OfficeSuite.Mail.MailEditor;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Core.DragAndDrop;
using OfficeSuite.Mail.Wpf.Validation;
using OfficeSuite.Mail.Wpf.ViewModels.FileMenu;
using OfficeSuite.Mail.Wpf.ViewModels.SignatureManager;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Extensions;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.SpellCheck;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Emojis;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.EventArguments;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Win32;
using Prism.Commands;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ILogger = OfficeSuite.Framework.ILogger;
using KeyEventArgs = OfficeSuite.Cef.KeyEventArgs;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;
using IDispatcher = OfficeSuite.Organizer.Common.Interfaces.IDispatcher;
using ICalendarEvent = OfficeSuite.Organizer.Core.Interfaces.ICalendarEvent;
using RightToLeftSupport = OfficeSuite.Localization.RightToLeftSupport;
using OfficeSuite.Organizer.Wpf.Extensions;
using UrlChangeHandlerViewModel = GalreRex.Organizer.Wpf.ViewModels.UrlChangeHandlerViewModel;

namespace OfficeSuite.Mail.Wpf.ViewModels;

/// <summary>
/// Implements the attachment, close-notification and address-box contracts so the compose view can
/// route attachment edits, window closing and recipient edits here. The inherited members supply
/// the Attachments list, the From, Sender, To, Cc and Bcc collections, validation and the
/// notification and error dialog interactions.
/// </summary>
public class ComposeEmailViewModel : MailBaseViewModel<ComposeEmailViewModel>, IAttachmentEvents, ICloseNotifiable, IMailAddressesBoxViewModel<RecipientViewModel>
{
    /// <summary>
    /// Per-attachment limit of 20 × 1024 × 1024 = 20,971,520 bytes. AttachInternal checks it for
    /// every source, and OnInsertPictureExecutedAsync checks it for an inserted picture file.
    /// </summary>
    private const int MaxAttachmentSize = 20 * 1024 * 1024;
    /// <summary>
    /// Cap on the sum of all attachment sizes, 150 × 1024 × 1024 = 157,286,400 bytes.
    /// AttachInternal adds each candidate's size to the running total of the existing attachments
    /// before accepting it.
    /// </summary>
    private const int MaxTotalAttachmentSize = 150 * 1024 * 1024;

    private static readonly object detectLanguageLock = new();

    private readonly IComposeValidator composeValidator;
    private readonly IDispatcher dispatcher;
    private readonly IMailApplication application;
    private readonly ILayoutSettings layoutSettings;
    /// <summary>
    /// Used both to fill Accounts at construction and to append a view model when the application
    /// reports a new account.
    /// </summary>
    private readonly Func<Account, AccountViewModel> accountViewModelFactory;
    private readonly IEmailParserService emailParser;
    /// <summary>
    /// Owns the periodic timer. It is created in the constructor but only started once
    /// TryUpdateCompositionDataAndStartAutoSave sees the editor initialized and the load finished.
    /// </summary>
    private readonly ComposeWindowAutoSaver autoSaver;
    /// <summary>
    /// These factories are keyed by the new message item. The first builds the in-memory
    /// composition, the temp updater writes the working copy, and the draft updater writes a draft
    /// under the chosen account; SaveMessageAsync calls the two updaters in that order.
    /// </summary>
    private readonly Func<AccountItem, IMailMessageComposition> mailMessageCompositionFactory;
    private readonly Func<AccountItem, ICompositionMailMessageService> tempMailMessageUpdaterFactory;
    private readonly Func<AccountItem, Account, ICompositionMailMessageService> draftMailMessageUpdaterFactory;
    /// <summary>
    /// True while AttachInternal is running. It disables SendCommand so a message cannot be sent
    /// while attachment parts are still being added.
    /// </summary>
    private bool addingAttachments;
    private bool bccVisible;
    private bool ccVisible;
    /// <summary>
    /// Set before raising CloseInteraction after a successful send, or when the replied-to account
    /// is removed, so HandleWindowClosingAsync skips the save prompt. OnClosing resets it on every
    /// close attempt.
    /// </summary>
    private bool forceClose;
    private MailCompositionContext context;
    /// <summary>
    /// Draft item written by the most recent successful save, or loaded from the composition data.
    /// The next save or send deletes it after writing a new item, and its id is persisted in the
    /// composition metadata.
    /// </summary>
    private AccountItem lastSavedDraftMessage;
    private IUserManager userManager;
    private readonly IEmailsFromAddressbookService emailsFromAddressbookService;
    private AccountViewModel selectedAccount;
    /// <summary>
    /// Set for the duration of Send. It disables SendCommand and suppresses the unsaved-changes
    /// prompt on close.
    /// </summary>
    public bool sendCommandExecuting;
    private int signaturesCount;
    private MailEditorContext mailEditorContext;
    private IContentProvider contentProvider;
    /// <summary>
    /// Becomes true only at the end of LoadMessageAsync. It gates SendCommand, the filling of From
    /// and Sender, and the auto-save start.
    /// </summary>
    private bool isLoaded;
    /// <summary>
    /// Snapshots compared by HasChangesInternal. The draft snapshot is refreshed after every draft
    /// save and once when auto save starts. The temp snapshot is refreshed every time
    /// UpdateCompositionData persists the working copy.
    /// </summary>
    private SavedMessageMetadata lastSavedDraftMessageMetadata = new();
    private SavedMessageMetadata lastSavedTempMessageMetadata = new();
    public MailImportance importance;
    private readonly IComposeEmailValidator composeEmailValidator;
    private readonly ILanguageIdentification languageIdentification;
    /// <summary>
    /// Single-slot semaphore around SaveMessageAsync, shared by manual saves, auto saves and
    /// sending. Without it, two saves could each write a draft and both try to delete the same
    /// previous draft.
    /// </summary>
    private readonly SemaphoreSlim saveAsyncLock = new(1, 1);

    /// <summary>
    /// Save some metadata to be able to compare old metadata to new metadata to establish if there
    /// is anything new to save or things are the same as last save.
    /// </summary>
    private class SavedMessageMetadata
    {
        public SavedMessageMetadata() { }

        /// <summary>
        /// Editor and attachment change timestamps at snapshot time. A later timestamp on the view
        /// model means content changed since the snapshot.
        /// </summary>
        public DateTime? EditorLastChangeDate { get; private set; }
        public DateTime? AttachmentsChangeDate { get; private set; }

        public Account SelectedAccount { get; private set; }

        /// <summary>
        /// These defaults describe an empty, normal-importance message with no account. They hold
        /// until the first UpdateFrom call.
        /// </summary>
        public string Subject { get; private set; } = string.Empty;
        public List<MailMessageSummaryAddress> To { get; private set; } = new();
        public List<MailMessageSummaryAddress> Cc { get; private set; } = new();
        public List<MailMessageSummaryAddress> Bcc { get; private set; } = new();
        public MailImportance Importance { get; private set; } = MailImportance.Normal;

        /// <summary>
        /// Subject, recipients and importance come from the given composition, while the editor
        /// date, attachment date and account come from the view model. The addresses are copied
        /// into new objects and lists, so later edits to the composition do not alter the snapshot.
        /// </summary>
        public void UpdateFrom(ICompositionMailMessage compositionMailMessage, ComposeEmailViewModel model)
        {
            Subject = compositionMailMessage.Subject;
            // Each address keeps its type here, but HaveAddressesChanged compares only Address and
            // Name, position by position.
            To = compositionMailMessage.To.Select(addr => new MailMessageSummaryAddress() { Type = MailMessageSummaryAddressTypes.To, Address = addr.Address, Name = addr.Name }).ToList();
            Cc = compositionMailMessage.Cc.Select(addr => new MailMessageSummaryAddress() { Type = MailMessageSummaryAddressTypes.Cc, Address = addr.Address, Name = addr.Name }).ToList();
            Bcc = compositionMailMessage.Bcc.Select(addr => new MailMessageSummaryAddress() { Type = MailMessageSummaryAddressTypes.Bcc, Address = addr.Address, Name = addr.Name }).ToList();
            EditorLastChangeDate = model.MailEditorInteractions?.GetLastChangeDate();
            AttachmentsChangeDate = model.AttachmentsChangeDate;
            SelectedAccount = model.SelectedAccount?.Account;
            Importance = compositionMailMessage.Importance;
        }
    }

    public ObservableCollection<SignatureViewModel> Signatures { get; set; } = new();

    /// <summary>
    /// Raised by AttachInternal when a user whose subscription is not exactly Premium tries to
    /// attach a .eml file.
    /// </summary>
    public InteractionRequest<LockedPremiumFeature> ShowPremiumDialog { get; } = new();

    /// <summary>
    /// Asks whether to send with an empty or whitespace subject. Only a Yes answer lets sending
    /// continue.
    /// </summary>
    public InteractionRequest<Notification, MessageBoxResult> ConfirmationSendInteraction { get; } = new();

    /// <summary>
    /// Raised on close when there are unsaved changes. Yes saves, None cancels the close, and No
    /// closes without saving.
    /// </summary>
    public InteractionRequest<Notification, MessageBoxResult> ConfirmationSaveInteraction { get; } = new();

    /// <summary>
    /// Used by ExpandGroupAsync. Its checkbox lets the user stop being asked about expanding
    /// groups.
    /// </summary>
    public InteractionRequest<Notification, CheckboxMessageBoxDialogResult> NotificationDialogWithCheckInteraction { get; } = new();

    /// <summary>
    /// View models for the inline parts loaded with the message. SaveMessageAsync merges them with
    /// Attachments when checking that every part has its content.
    /// </summary>
    public ObservableCollection<MailAttachmentViewModel> NonAttachmentParts { get; } = new();

    /// <summary>
    /// Asks the view to close the window. Callers set forceClose first so no save prompt appears.
    /// </summary>
    public InteractionRequest CloseInteraction { get; } = new();

    /// <summary>
    /// Stamped with the local time whenever an attachment is added or removed through the UI paths.
    /// Attachments added in bulk during load do not stamp it. HasChangesInternal compares it with
    /// the snapshot's copy.
    /// </summary>
    public DateTime? AttachmentsChangeDate { get; private set; }

    /// <summary>
    /// Wires the commands and event handlers and fills the account list, then assigns Context last,
    /// which starts LoadMessageAsync without waiting for it. The recipient collection handlers are
    /// attached before that assignment, so the recipients added by the load reach the composition.
    /// </summary>
    public ComposeEmailViewModel(
        IMailApplication application,
        ILayoutSettings layoutSettings,
        IGlobalSettings settings,
        IComposeValidator validator,
        ILogger logger,
        IDispatcher dispatcher,
        IInputOutputService ioService,
        IExceptionHelper exceptionHelper,
        Func<Account, AccountViewModel> accountViewModelFactory,
        Func<SequenceNumber, MailCompositionPart, MailAttachmentViewModel> mailAttachmentViewModelFactory,
        IImageLoader imageLoader,
        IUserManager userManager,
        IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory,
        Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory,
        IClipboard clipboard,
        IEmailsFromAddressbookService emailsFromAddressbookService,
        SpellCheckViewModel spellCheckViewModel,
        UrlChangeHandlerViewModel urlChangeHandler,
        IEmailParserService emailParser,
        IAsyncDataObjectFactory dataObjectFactory,
        InsertEmojiViewModel insertEmojiViewModel,
        Func<AccountItem, IMailMessageComposition> mailMessageCompositionFactory,
        Func<AccountItem, ICompositionMailMessageService> tempMailMessageUpdaterFactory,
        Func<AccountItem, Account, ICompositionMailMessageService> draftMailMessageUpdaterFactory,
        ICalendarFileOpener calendarFileOpener,
        MailCompositionContext mailCompositionContext,
        IComposeEmailValidator composeEmailValidator,
        MiraLor.AppMode.IApplicationModeViewModel applicationMode)
        : base(application, validator, logger, settings, ioService, exceptionHelper, imageLoader, mailAttachmentViewModelFactory, mailMessageSummaryViewModelFactory, mailMessageViewModelFactory, clipboard, dataObjectFactory, calendarFileOpener)
    {
        this.dispatcher = dispatcher;
        this.composeValidator = validator;
        this.application = application;
        this.layoutSettings = layoutSettings;
        this.accountViewModelFactory = accountViewModelFactory;
        this.userManager = userManager;
        this.emailsFromAddressbookService = emailsFromAddressbookService;
        this.emailParser = emailParser;
        this.mailMessageCompositionFactory = mailMessageCompositionFactory;
        this.tempMailMessageUpdaterFactory = tempMailMessageUpdaterFactory;
        this.draftMailMessageUpdaterFactory = draftMailMessageUpdaterFactory;
        // The auto saver keeps a reference back to this view model so it can call HasChanges,
        // HasTempChanges, UpdateCompositionData and SaveAsync.
        this.autoSaver = new(logger, dispatcher, this);

        SpellCheckViewModel = spellCheckViewModel;
        InsertEmojiViewModel = insertEmojiViewModel;
        UrlChangeHandler = urlChangeHandler;

        // Accounts must exist before FillAccounts, which also preselects the first account. At
        // this point MailEditorInteractions is null and isLoaded is false, so the selection does
        // not fill From or Sender yet.
        Accounts = new();
        FillAccounts();

        // Send is available only after loading finishes and while neither a send nor an attachment
        // batch is running. Changes to isLoaded and addingAttachments are followed by
        // RaiseCanExecuteChanged.
        SendCommand = new DelegateCommand(OnSendExecuted, () => isLoaded && !sendCommandExecuting && !addingAttachments);
        SaveCommand = new DelegateCommand(OnSaveExecuted);
        // Enabled only when at least one attachment is selected. RaiseAttachmentRelatedEvents
        // refreshes this state.
        RemoveAttachmentsCommand = new DelegateCommand(OnRemoveAttachments, () => Attachments.Any(x => x.IsSelected));
        RemoveAttachmentCommand = new(OnRemoveAttachment);
        AttachCommand = new DelegateCommand(OnAttach);
        FileListDroppedCommand = new DelegateCommand<string[]>(OnFileListDropped);
        ImagePastedCommand = new DelegateCommand(OnImagePasted);
        // The mail-attach commands are wrapped in PremiumFeatureCommand together with a feature
        // name. AttachInternal uses the same "Attach Mail" id when it shows the premium dialog.
        MailMessagesDroppedCommand = new(new DelegateCommand<MailItemsInfo>(OnMailMessagesDroppedCommandExecuted), "Attach Mail");
        MailMessagesPastedCommand = new(new DelegateCommand<IEnumerable<KeyValuePair<int, ulong>>>(OnMailMessagesPastedCommandExecuted), "Attach Mail");
        MailMessagePartsPastedCommand = new(new DelegateCommand<IEnumerable<KeyValuePair<int, ulong>>>(OnMailMessagePartsPastedCommandExecuted), "Add Existing Attachment");
        EmptyClipboardPastedCommand = new DelegateCommand(EmptyClipboardPastedCommandExecuted);
        EditorInitializedCommand = new DelegateCommand(EditorInitializedCommandExecuted);
        AddEmailsFromAddressbookCommand = new DelegateCommand<ICollection<RecipientViewModel>>(AddEmailsFromAddressbook);
        ToggleCcVisibleCommand = new DelegateCommand(() => CcVisible = !CcVisible);
        ToggleBccVisibleCommand = new DelegateCommand(() => BccVisible = !BccVisible);
        InsertPictureCommand = new DelegateCommand(OnInsertPictureExecuted);
        ChangeImportanceCommand = new DelegateCommand<MailImportance?>((MailImportance? importance) => { OnChangeImportanceExecuted(importance); });

        CanRemoveAttachments = true;
        // Subject starts empty rather than null, matching the snapshot default, so an untouched
        // message compares equal by subject.
        Subject = string.Empty;

        // Weak handlers keep the long-lived user manager and application from holding this view
        // model alive after its window is gone.
        WeakEventManager<IUserManager, SubscriptionTypeChangedEventArgs>.AddHandler(userManager, nameof(IUserManager.SubscriptionTypeChanged), OnSubscriptionTypeChanged);
        // The removal handler is asynchronous. Forget logs any failure, because the event delegate
        // cannot await it.
        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IMailApplication.AccountRemoved), (s, e) => OnAccountRemoved(s, e).Forget(logger));
        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IMailApplication.AccountAdded), OnAccountAdded);
        WeakEventManager<IApplication, DefaultAccountChangedEventArgs>.AddHandler(application, nameof(IMailApplication.DefaultAccountChanged), OnDefaultAccountChanged);

        // Each recipient collection forwards its edits to MailMessageComposition. FindAddressType
        // maps the collection instance back to an address type.
        this.From.CollectionChanged += this.AddressCollection_CollectionChanged;
        this.Sender.CollectionChanged += this.AddressCollection_CollectionChanged;
        this.To.CollectionChanged += this.AddressCollection_CollectionChanged;
        this.Cc.CollectionChanged += this.AddressCollection_CollectionChanged;
        this.Bcc.CollectionChanged += this.AddressCollection_CollectionChanged;
        this.Context = mailCompositionContext;
        this.composeEmailValidator = composeEmailValidator;
        this.ApplicationMode = applicationMode;
    }

    /// <summary>
    /// Keeps MailMessageComposition in step with the bound recipient collections. Edits made before
    /// LoadMessageAsync creates the composition are ignored. Only Add, Remove and Reset actions are
    /// handled. On Add, plain email entries become addresses at the event's starting index.
    /// Account-bound group entries with a positive id become group references.
    /// </summary>
    private void AddressCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (this.MailMessageComposition != null)
        {
            MailMessageSummaryAddressTypes type = this.FindAddressType(sender);
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (RecipientViewModel item in e.NewItems.OfType<RecipientViewModel>())
                {
                    if (item.RecipientType.HasFlag(RecipientType.Email))
                    {
                        this.MailMessageComposition.InsertAddress(e.NewStartingIndex, item.MailMessageAddress, type);
                    }
                    else if (item.Account is not null)
                    {
                        // An account-bound entry is mirrored only when it has an id above 0 and
                        // carries the Group flag. Other account-bound entries are not inserted.
                        if (item.Id.HasValue)
                        {
                            if (item.Id.Value > 0 && item.RecipientType.HasFlag(RecipientType.Group))
                            {
                                this.MailMessageComposition.InsertAddressGroupReference(e.NewStartingIndex, item.MailMessageAddress as MailMessageAddressGroupReference, type);
                            }
                        }
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (RecipientViewModel item in e.OldItems.OfType<RecipientViewModel>())
                {
                    if (item.RecipientType.HasFlag(RecipientType.Email))
                    {
                        this.MailMessageComposition.RemoveAddress(item.MailMessageAddress, type);
                    }
                    else if (item.RecipientType.HasFlag(RecipientType.Group))
                    {
                        this.MailMessageComposition.RemoveAddressGroupReference(item.MailMessageAddress as MailMessageAddressGroupReference, type);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Clear on an ObservableCollection raises Reset, so clearing a recipient list also
                // empties that address type in the composition.
                this.MailMessageComposition.ClearAddresses(type);
            }
        }
    }

    /// <summary>
    /// Identifies the collection by reference. Any other sender throws NotSupportedException, which
    /// propagates out of the collection change notification.
    /// </summary>
    private MailMessageSummaryAddressTypes FindAddressType(object sender)
    {
        if (sender == this.From)
        {
            return MailMessageSummaryAddressTypes.From;
        }
        else if (sender == this.Sender)
        {
            return MailMessageSummaryAddressTypes.Sender;
        }
        else if (sender == this.To)
        {
            return MailMessageSummaryAddressTypes.To;
        }
        else if (sender == this.Cc)
        {
            return MailMessageSummaryAddressTypes.Cc;
        }
        else if (sender == this.Bcc)
        {
            return MailMessageSummaryAddressTypes.Bcc;
        }
        else
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Returns the members of a group recipient as new plain recipients. It returns null when the
    /// item is not exactly of type Group with an id, when the user declines, when the group is
    /// empty, or when anything throws (the error is logged). The prompt is skipped once
    /// DoNotAskExpandGroupRecipients is on. The equality test requires RecipientType to be exactly
    /// Group, not just to contain the flag.
    /// </summary>
    public async Task<IEnumerable<RecipientViewModel>> ExpandGroupAsync(RecipientViewModel recipientGroup)
    {
        IEnumerable<RecipientViewModel> result = null;
        try
        {
            if (recipientGroup?.RecipientType == RecipientType.Group && recipientGroup.Id.HasValue)
            {
                bool mayExpand;
                if (application.Settings.DoNotAskExpandGroupRecipients)
                {
                    mayExpand = true;
                }
                else
                {
                    mayExpand = false;
                    bool doNotAskExpand = false;

                    CheckboxMessageBoxDialogResult yesNoResult =
                        await this.NotificationDialogWithCheckInteraction.RaiseAsync(
                            new Notification(
                                OfficeStrings.OSM_Mail_ExpandGroupRecipients_MessageBox_Title,
                                OfficeStrings.OSM_Mail_ExpandGroupRecipients_MessageBox_Message)
                        );

                    if (yesNoResult.MessageBoxResult == MessageBoxResult.Yes)
                    {
                        mayExpand = true;
                        doNotAskExpand = yesNoResult.CheckboxChecked;
                    }

                    // The don't-ask choice is stored only together with a Yes answer, because
                    // doNotAskExpand stays false otherwise.
                    if (doNotAskExpand)
                        application.Settings.DoNotAskExpandGroupRecipients = true;
                }

                if (mayExpand)
                {
                    // ToList materializes the members once, so Any and the returned sequence do
                    // not query the application twice.
                    var recipients = application.GetGroupEmailAddresses(recipientGroup.Account, recipientGroup.Id.Value).Select(e => new RecipientViewModel(e.Address, e.Name)).ToList();
                    if (recipients.Any())
                        result = recipients;
                    else
                    {
                        // For an empty group, the group's name is formatted into the notice text
                        // and the method returns null.
                        string messageTemplate = OfficeStrings.OSM_Groups_EmptyGroupDialog_Message;
                        await this.NotificationDialogInteraction.RaiseAsync(new Notification(
                            InternationalStrings.OSM_DialogCaption,
                            String.Format(messageTemplate, recipientGroup.Name)));
                    }
                }
            }
        }
        catch (Exception e)
        {
            this.logger.LogError(e);
        }

        return result;
    }

    public InsertEmojiViewModel InsertEmojiViewModel { get; }

    public int SignaturesCount
    {
        get
        {
            return this.signaturesCount;
        }

        set
        {
            if (this.signaturesCount != value)
            {
                this.signaturesCount = value;
                RaisePropertyChanged(nameof(this.SignaturesCount));
            }
        }
    }

    internal async void OnMailMessagesDroppedCommandExecuted(MailItemsInfo mailItemsInfo)
    {
        await this.AttachMailMessages(mailItemsInfo);
    }

    /// <summary>
    /// Resolves each dropped message's account by id and skips messages whose account is no longer
    /// present. The items are collected in a HashSet, so items that are equal under AccountItem's
    /// equality are attached once.
    /// </summary>
    private async Task AttachMailMessages(MailItemsInfo mailItemsInfo)
    {
        HashSet<AccountItem> accountItems = new();
        foreach (var messageInfo in mailItemsInfo.MessagesInfo)
        {
            Account account = this.application.AllAccounts
                .Where(a => a.Id == messageInfo.AccountId)
                .FirstOrDefault();

            if (account != null)
            {
                // The message id is narrowed to int for AccountItem.
                _ = accountItems.Add(new AccountItem(account, (int)messageInfo.MessageId));
            }
        }
        await this.AttachMailMessages(accountItems);
    }

    /// <summary>
    /// Builds one .eml attachment source per message from its summary, named after the subject and
    /// sized by the summary size. It then passes the list through the premium and size checks in
    /// AttachInternal. Messages without a mail account or summary are skipped, and any exception is
    /// logged. Example: a subject of "Report" gives "Report.eml".
    /// </summary>
    private async Task AttachMailMessages(IEnumerable<AccountItem> data)
    {
        try
        {
            List<Rfc822AttachmentSource> attachmentsSource = new();
            foreach (AccountItem item in data)
            {
                IMailAccount account = mailApplication.GetAccount<IMailAccount>(item.Account);
                if (account != null)
                {
                    MailMessageSummary mailMessageSummary = account.MailMessages.GetMessageSummary((ulong)item.Id);
                    if (mailMessageSummary != null)
                    {
                        // The .eml suffix is what the file-source overload of AttachInternal looks
                        // for when deciding whether the premium dialog is needed.
                        attachmentsSource.Add(new(item.Account, item.Id, mailMessageSummary.Subject + ".eml", (long)mailMessageSummary.Size));
                    }
                }
            }

            await AttachInternal(attachmentsSource);
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    /// <summary>
    /// Wraps existing message parts so they can be attached again. Parts whose account or part
    /// cannot be found are skipped, and errors are logged.
    /// </summary>
    private async Task AttachMailMessageParts(IEnumerable<AccountMessagePartId> data)
    {
        try
        {
            List<MailMessagePartAttachmentSource> attachmentsSource = new();
            foreach (AccountMessagePartId item in data)
            {
                IMailAccount account = mailApplication.GetAccount<IMailAccount>(item.Account);
                if (account != null)
                {
                    MailMessagePart part = account.MessageParts.GetMessagePart(item.MessagePartId);
                    if (part != null)
                    {
                        // These sources are not file sources, so the call resolves to the
                        // IAttachmentSource overload of AttachInternal. The .eml premium check
                        // does not apply to them; the size limits still do.
                        attachmentsSource.Add(new(item.Account, part));
                    }
                }
            }

            await AttachInternal(attachmentsSource);
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    /// <summary>
    /// Each pair's key is taken as the account id and its value as the message part id. Pairs whose
    /// account is unknown are dropped.
    /// </summary>
    private async void OnMailMessagePartsPastedCommandExecuted(IEnumerable<KeyValuePair<int, ulong>> accountItems)
    {
        List<AccountMessagePartId> datas = new();

        foreach (var accountItem in accountItems)
        {
            var account = mailApplication.AllAccounts.FirstOrDefault(acc => acc.Id == accountItem.Key);
            if (account != null)
            {
                datas.Add(new AccountMessagePartId(account, accountItem.Value));
            }
        }

        await AttachMailMessageParts(datas);
    }

    /// <summary>
    /// Each pair's Key is taken as the account id and its Value as the message id, matching the
    /// drop path's MailMessagesInfo fields.
    /// </summary>
    internal async void OnMailMessagesPastedCommandExecuted(IEnumerable<KeyValuePair<int, ulong>> messageIdAccountIdKeyValuePairs)
    {
        IEnumerable<MailMessagesInfo> mailMessages = messageIdAccountIdKeyValuePairs.Select(m => new MailMessagesInfo() { AccountId = m.Key, MessageId = m.Value });
        MailItemsInfo itemInfo = new MailItemsInfo()
        {
            MessagesInfo = mailMessages.ToList()
        };
        await AttachMailMessages(itemInfo);
    }

    /// <summary>
    /// Handles a paste that carried no recognized content. If the clipboard holds a file drop list,
    /// those files are attached as if they had been dropped. Failures are logged.
    /// </summary>
    private async void EmptyClipboardPastedCommandExecuted()
    {
        try
        {
            if (clipboard.ContainsFileDropList())
            {
                IEnumerable<string> files = clipboard.GetFileDropList();
                await AttachFiles(files);
            }
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }
    }

    public bool EditorInitialized { get; private set; }

    /// <summary>
    /// Called once the editor is ready. Auto save needs both this flag and isLoaded, so whichever
    /// of the two finishes last actually starts it.
    /// </summary>
    private void EditorInitializedCommandExecuted()
    {
        this.logger.LogInfo($"{nameof(ComposeEmailViewModel)}.{nameof(EditorInitializedCommandExecuted)}");
        this.EditorInitialized = true;
        this.TryUpdateCompositionDataAndStartAutoSave();
    }

    /// <summary>
    /// Runs only when both the editor and the load are ready. It snapshots the draft metadata,
    /// persists the composition data and starts language detection in the background. The finally
    /// block starts the auto saver even when one of those steps throws, including after the early
    /// return in the catch.
    /// </summary>
    private void TryUpdateCompositionDataAndStartAutoSave()
    {
        if (this.EditorInitialized && this.isLoaded)
        {
            try
            {
                // Taking the snapshot first means HasChanges compares later edits with the loaded
                // state rather than with the empty defaults.
                this.lastSavedDraftMessageMetadata.UpdateFrom(this.MailMessageComposition, this);
                this.UpdateCompositionData();
                this.SpellCheckViewModel.DetectLanguageAsync().Forget(this.logger);
            }
            catch (Exception e)
            {
                this.logger.LogError(e);
                return;
            }
            finally
            {
                // at this stage, when the editor has been initialized, we can start the auto saver
                this.autoSaver.Start();
            }
        }
    }

    /// <summary>
    /// A new selection notifies the editor with the account's Guid (null when cleared) and rebuilds
    /// From and Sender from that account before raising the change.
    /// </summary>
    public AccountViewModel SelectedAccount
    {
        get => selectedAccount;
        set
        {
            if (value != selectedAccount)
            {
                selectedAccount = value;
                this.MailEditorInteractions?.NotifyAccountChange(selectedAccount?.Account.Guid);
                this.UpdateFromAndSender();
                RaisePropertyChanged(nameof(this.SelectedAccount));
            }
        }
    }

    private string MimeMessageId { get; set; }

    /// <summary>
    /// Any subscription other than Free counts as premium here. AttachInternal instead requires
    /// exactly Premium before it allows .eml files.
    /// </summary>
    public bool IsPremium
    {
        get
        {
            return userManager.User.SubscriptionType != SubscriptionType.Free;
        }
    }

    public bool IsPremiumWithOneAccount
    {
        get
        {
            return IsPremium && Accounts.Count == 1;
        }
    }

    /// <summary>
    /// Determines whether the 'from account chooser' is enabled. In order for this field to be enabled:
    /// - User must be a premium one
    /// - And there must be more than 1 account set on the device.
    /// </summary>
    public bool IsAccountChooserEnabled
    {
        get
        {
            // Example: a premium user with 3 accounts gets true; a premium user with 1 account
            // gets false; a free user gets false whatever the count.
            return IsPremium && !IsPremiumWithOneAccount;
        }
    }

    public IEnumerable<AccountMessagePart> StaticBodies { get; set; }

    public DelegateCommand SendCommand { get; set; }

    public DelegateCommand AttachCommand { get; set; }

    public DelegateCommand RemoveAttachmentsCommand { get; set; }

    public DelegateCommand<MailAttachmentViewModel> RemoveAttachmentCommand { get; set; }

    public DelegateCommand ImagePastedCommand { get; set; }

    public DelegateCommand ToggleCcVisibleCommand { get; set; }

    public DelegateCommand ToggleBccVisibleCommand { get; set; }

    public DelegateCommand<string[]> FileListDroppedCommand { get; set; }

    public DelegateCommand SaveCommand { get; set; }

    public DelegateCommand<KeyEventArgs> KeyEventCommand { get; private set; }

    public PremiumFeatureCommand MailMessagesDroppedCommand { get; set; }

    public PremiumFeatureCommand MailMessagesPastedCommand { get; set; }

    public PremiumFeatureCommand MailMessagePartsPastedCommand { get; set; }

    public DelegateCommand EmptyClipboardPastedCommand { get; set; }

    public DelegateCommand EditorInitializedCommand { get; set; }

    public DelegateCommand<IEmailAddressViewModel> DeleteMailAddress { get; set; }

    public DelegateCommand<string> GoPremiumCommand { get; set; }

    public DelegateCommand<ICollection<RecipientViewModel>> AddEmailsFromAddressbookCommand { get; }

    public DelegateCommand InsertPictureCommand { get; }

    public DelegateCommand<MailImportance?> ChangeImportanceCommand { get; set; }

    /// <summary>
    /// Attempts to add a recipients from an AddressBook to To, Cc, or Bcc.
    /// </summary>
    /// <param name="recipients">The collection of recipients to be added to.</param>
    private void AddEmailsFromAddressbook(ICollection<RecipientViewModel> recipients)
    {
        try
        {
            foreach (var recipient in this.emailsFromAddressbookService.ShowAddressbook())
            {
                if (recipients.All(x => x.Address != recipient.Address || x.Name != recipient.Name))
                {
                    recipients.Add(recipient);
                }
            }
        }
        catch (Exception e)
        {
            this.logger.LogError(e);
        }
    }

    public IMailEditorInteractions MailEditorInteractions { get; set; }

    public bool CcVisible
    {
        get => ccVisible;

        set
        {
            if (ccVisible != value)
            {
                ccVisible = value;
                RaisePropertyChanged(nameof(this.CcVisible));
            }
        }
    }

    public bool BccVisible
    {
        get => bccVisible;

        set
        {
            if (bccVisible != value)
            {
                bccVisible = value;
                RaisePropertyChanged(nameof(BccVisible));
            }
        }
    }

    public AccountItem NewMessage { get; private set; }

    public AccountItem InReplyOfMessage { get; private set; }

    /// <summary>
    /// Assigning a context starts LoadMessageAsync without awaiting it, so the setter returns
    /// before loading finishes and load failures are only logged. Assigning null raises the change
    /// but loads nothing.
    /// </summary>
    public MailCompositionContext Context
    {
        get => context;

        set
        {
            context = value;
            RaisePropertyChanged(nameof(Context));
            this.LoadMessageAsync(context).Forget(this.logger);
        }
    }

    public MiraLor.AppMode.IApplicationModeViewModel ApplicationMode { get; }

    public ObservableCollection<AccountViewModel> Accounts { get; }

    public MailEditorContext MailEditorContext
    {
        get => mailEditorContext;
        set
        {
            mailEditorContext = value;
            RaisePropertyChanged(nameof(this.MailEditorContext));
        }
    }

    /// <summary>
    /// The same provider supplies the body text for saving and the text for spell checking.
    /// </summary>
    public IContentProvider ContentProvider
    {
        get => contentProvider;
        set
        {
            contentProvider = value;
            this.SpellCheckViewModel.ContentProvider = value;
        }
    }

    protected override Account CurrentAccount => throw new NotImplementedException();

    /// <summary>
    /// Unless the session is ending, registers HandleWindowClosingAsync as a pending operation on
    /// the event arguments so the close can wait for the save prompt. The finally block always
    /// clears forceClose. If Cancel is not set at that moment, it also disposes the auto-save
    /// timer.
    /// </summary>
    public void OnClosing(WindowClosingEventArgs eventArgs)
    {
        try
        {
            if (!eventArgs.SessionEnding)
            {
                eventArgs.AddPendingOperation(this.HandleWindowClosingAsync(eventArgs));
            }
        }
        finally
        {
            this.forceClose = false;
            if (!eventArgs.Cancel)
            {
                this.autoSaver.Destroy();
            }
        }
    }

    /// <summary>
    /// Decides whether closing goes ahead. Unless forceClose is set, it shows the save prompt when
    /// change detection succeeded, reported changes, and no send is running. Yes saves, and the
    /// close continues whether or not the save wrote anything. None cancels the close, and No lets
    /// it proceed. When closing goes ahead, the timer is stopped and the new-message item is
    /// deleted from its account.
    /// </summary>
    public async Task HandleWindowClosingAsync(WindowClosingEventArgs args)
    {
        if (!this.forceClose)
        {
            bool hasErrors = false;
            bool hasChanges = false;
            try
            {
                // A failure in change detection is logged and counts as an error, which skips the
                // prompt and lets the window close.
                hasChanges = this.HasChanges();
            }
            catch (Exception e)
            {
                this.logger.LogError(e);
                hasErrors = true;
            }

            if (!hasErrors && !this.sendCommandExecuting && hasChanges)
            {
                MessageBoxResult messageBoxResult = await this.ConfirmationSaveInteraction.RaiseAsync(
                    new Notification(
                        OfficeStrings.OSM_ComposeMailSaveTitle,
                        OfficeStrings.OSM_ComposeMailSaveMessage)
                );
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    await this.SaveAsync();
                }
                else if (messageBoxResult == MessageBoxResult.None)
                {
                    args.Cancel = true;
                }
                else if (messageBoxResult == MessageBoxResult.No)
                {
                    args.Cancel = false;
                }
            }
        }

        if (!args.Cancel)
        {
            this.autoSaver.Stop();

            if (NewMessage != null)
            {
                var mailAccount = application.GetAccount<IMailAccount>(NewMessage.Account);
                mailAccount?.MailMessages.DeleteMessage((ulong)NewMessage.Id);
            }
        }
    }

    /// <summary>
    /// Picks the account view model that matches the mail account by IsAccountEqual. It clears the
    /// selection when none matches.
    /// </summary>
    private void SelectAccount(IMailAccount mailAccount)
    {
        foreach (AccountViewModel vm in Accounts)
        {
            if (vm.IsAccountEqual(mailAccount))
            {
                SelectedAccount = vm;
                return;
            }
        }

        SelectedAccount = null;
    }

    /// <summary>
    /// Only free users follow the default account when it changes. Premium users keep the account
    /// they chose.
    /// </summary>
    private void OnDefaultAccountChanged(object sender, DefaultAccountChangedEventArgs accountEventArgs)
    {
        if (userManager.User.SubscriptionType == SubscriptionType.Free)
        {
            SelectDefaultAccount();
        }
    }

    private void SelectDefaultAccount()
    {
        SelectedAccount = Accounts.FirstOrDefault(x => x.Account == application.DefaultAccount);
    }

    /// <summary>
    /// New accounts are appended without changing the current selection.
    /// </summary>
    private void OnAccountAdded(object sender, AccountEventArgs accountEventArgs)
    {
        Accounts.Add(accountViewModelFactory(accountEventArgs.Account));
    }

    /// <summary>
    /// If the removed account owns the message being replied to, the window is forced closed
    /// without a save prompt. Otherwise the account's view model is removed. If nothing is selected
    /// afterwards and a default account exists, that account is selected.
    /// </summary>
    private async Task OnAccountRemoved(object sender, AccountEventArgs accountEventArgs)
    {
        if (accountEventArgs.Account == this.MailEditorContext.InReplyOfMessage?.Account)
        {
            this.forceClose = true;
            await this.CloseInteraction.RaiseAsync();
            return;
        }

        AccountViewModel vm = Accounts.FirstOrDefault(x => x.Account == accountEventArgs.Account);
        if (vm != null)
        {
            _ = Accounts.Remove(vm);
        }

        if (SelectedAccount == null && application.DefaultAccount != null)
        {
            SelectedAccount = Accounts.FirstOrDefault(a => a.Id == application.DefaultAccount.Id);
        }
    }

    /// <summary>
    /// Switches to the default account when another one is selected, then refreshes the two premium
    /// flags the view binds to.
    /// </summary>
    private void OnSubscriptionTypeChanged(object sender, SubscriptionTypeChangedEventArgs subscriptionTypeChangedEventArgs)
    {
        if (SelectedAccount.Account != application.DefaultAccount)
        {
            SelectedAccount = Accounts.FirstOrDefault(x => x.Account == application.DefaultAccount);
        }

        RaisePropertyChanged(nameof(IsPremium));
        RaisePropertyChanged(nameof(IsPremiumWithOneAccount));
    }

    /// <summary>
    /// Rebuilds the list from the application's user accounts and selects the first one.
    /// LoadMessageAsync later replaces that selection with the context's outgoing account.
    /// </summary>
    private void FillAccounts()
    {
        Accounts.Clear();
        foreach (Account account in application.UserAccounts)
        {
            AccountViewModel vm = accountViewModelFactory(account);
            Accounts.Add(vm);
        }

        //Select the first account by default.
        SelectedAccount = Accounts.FirstOrDefault();
    }

    /// <summary>
    /// Pastes a clipboard image as an inline image. The raw bytes are hashed with CRC-32C on a
    /// worker thread, and an existing inline part with the same checksum is reused; otherwise a new
    /// inline part is added. The editor is then told to insert a cid reference to the part's
    /// content id, so pasting the same image twice yields one part referenced twice. Missing file
    /// or folder errors are logged by message only; other errors are logged in full.
    /// </summary>
    private async void OnImagePasted()
    {
        try
        {
            ImageClipboardContent clipboardImage = clipboard.GetImageRaw();
            if (clipboardImage?.DataStream is not null && clipboardImage?.Format is not ImageClipboardFormat.None)
            {
                // The part's subtype is fixed to png here. The clipboard format is only checked to
                // be something other than None.
                string format = "png";

                MailCompositionPart part = null;
                // The stream is disposed at the end of this block. The byte array copied from it
                // is what gets hashed and stored.
                using (var stream = clipboardImage.DataStream)
                {
                    var buffer = stream.ToArray();
                    //calculate crc32 in the worker thread
                    uint crc = await Task.Run(() => Crc32CAlgorithm.Compute(buffer));
                    //find inline attachment
                    part = MailMessageComposition.FindInlineAttachment(crc);
                    if (part == null)
                    {
                        MailMessagePartFormat mailMessagePartFormat = new("image", format, MimeKit.ContentEncoding.Binary);
                        part = await MailMessageComposition.AddInlineAttachmentAsync(buffer, 0, mailMessagePartFormat, crc);
                    }
                }

                // The part's account is resolved to read the stored message part, whose ContentId
                // the editor needs for the cid reference.
                var account = application.GetAccount<IMailAccount>(part.Account);
                if (account != null)
                {
                    MailMessagePart mailPart = account.MessageParts.GetMessagePart(part.MessagePartId);
                    this.MailEditorInteractions.InsertCidImage(mailPart.ContentId);
                }
            }
        }
        catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
        {
            logger.LogError($"Error while pasting image: {ex.Message}");
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    /// <summary>
    /// Shows the picture dialog, then continues the insertion in the background with errors logged.
    /// An empty or null selection does nothing.
    /// </summary>
    private void OnInsertPictureExecuted()
    {
        try
        {
            string selectedImage = this.intputOutputService.OpenImageDialog(OfficeStrings.OSM_Mail_InsertPictureDialogTitle);
            if (!string.IsNullOrEmpty(selectedImage))
            {
                OnInsertPictureExecutedAsync(selectedImage).Forget(logger);
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    /// <summary>
    /// Follows the same checksum-based reuse as pasting. The file is first checked against the 20
    /// MiB per-attachment limit, and an oversized file shows a notice instead. The MIME subtype
    /// comes from the detected image format.
    /// </summary>
    internal async Task OnInsertPictureExecutedAsync(string imagePath)
    {

        if (new FileInfo(imagePath).Length > MaxAttachmentSize)
        {
            Notification notification = new(OfficeStrings.OSM_AttachTooBigFileCaption, OfficeStrings.OSM_AttachTooBigImageMessage);
            await this.NotificationDialogInteraction.RaiseAsync(notification);
        }
        else
        {
            MailCompositionPart part = null;
            var imageResult = await ImageUtils.GetImageStreamAsync(imagePath);
            using (var stream = imageResult.Stream)
            {
                var buffer = stream.ToArray();
                //calculate crc32 in the worker thread
                uint crc = await Task.Run(() => Crc32CAlgorithm.Compute(buffer));
                //find inline attachment
                part = MailMessageComposition.FindInlineAttachment(crc);
                if (part == null)
                {
                    string mimeType = imageResult.Format.GetMimeType();
                    // Example: a format whose MIME type is image/jpeg gives the subtype jpeg, the
                    // part after the slash.
                    MailMessagePartFormat mailMessagePartFormat = new("image", mimeType.Split('/')[1], MimeKit.ContentEncoding.Binary);
                    part = await MailMessageComposition.AddInlineAttachmentAsync(buffer, 0, mailMessagePartFormat, crc);
                }
            }


            var account = application.GetAccount<IMailAccount>(part.Account);
            if (account != null)
            {
                MailMessagePart mailPart = account.MessageParts.GetMessagePart(part.MessagePartId);
                this.MailEditorInteractions.InsertCidImage(mailPart.ContentId);
            }
        }
    }

    /// <summary>
    /// Errors from attaching are caught and logged here, because an async void handler has no
    /// caller to observe them.
    /// </summary>
    public async void OnFileListDropped(string[] files)
    {
        try
        {
            await AttachFiles(files);
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }
    }

    /// <summary>
    /// Adds RemoveAttachmentsCommand's state to the base notifications, except while AddAttachments
    /// suppresses events during a bulk load.
    /// </summary>
    public override void RaiseAttachmentRelatedEvents()
    {
        base.RaiseAttachmentRelatedEvents();

        if (!surpressAttachmentsEvents)
        {
            this.RemoveAttachmentsCommand.RaiseCanExecuteChanged();
        }
    }

    private void OnRemoveAttachments()
    {
        RemoveSelectedAttachments();
    }

    /// <summary>
    /// ToList snapshots the selection, so removing items does not change the collection being
    /// enumerated.
    /// </summary>
    public void RemoveSelectedAttachments()
    {
        foreach (MailAttachmentViewModel attachmentViewModel in Attachments.Where(x => x.IsSelected).ToList())
        {
            this.RemoveAttachment(attachmentViewModel);
        }
    }

    private void OnRemoveAttachment(MailAttachmentViewModel attachment)
    {
        this.RemoveAttachment(attachment);
    }

    /// <summary>
    /// Removes the attachment from both the view list and the composition. It stamps
    /// AttachmentsChangeDate so HasChanges sees the removal.
    /// </summary>
    private void RemoveAttachment(MailAttachmentViewModel attachment)
    {
        Attachments.Remove(attachment);

        MailMessageComposition.RemoveAttachment(attachment.MailAttachment);
        this.AttachmentsChangeDate = DateTime.Now;
    }

    /// <summary>
    /// The dialog allows multiple selection. AttachFiles treats a null result as an empty list.
    /// </summary>
    private async void OnAttach()
    {
        try
        {
            IEnumerable<string> files = intputOutputService.OpenFileDialog(null, OfficeStrings.OSM_ComposeMailAttachTitle, null, true);
            await this.AttachFiles(files);
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }
    }

    /// <summary>
    /// Drops null and empty paths, then drops directories. If any directory was dropped, a notice
    /// is shown, but the remaining files are still attached. Example: ["a.txt", a folder path, ""]
    /// shows the folder notice and then attaches only a.txt.
    /// </summary>
    private async Task AttachFiles(IEnumerable<string> files)
    {
        IEnumerable<string> allFiles = files?.Where(f => !string.IsNullOrEmpty(f)) ?? Enumerable.Empty<string>();
        IEnumerable<FileAttachmentSource> filesAttachments = allFiles.Where(f => !this.IsFolder(f)).Select(f => new FileAttachmentSource(f));
        if (filesAttachments.Count() < allFiles.Count())
        {
            Notification notification = new(OfficeStrings.OSM_CannotAttachDirectoryErrorTitle, OfficeStrings.OSM_CannotAttachDirectoryErrorMsg);
            await this.NotificationDialogInteraction.RaiseAsync(notification);
        }

        await AttachInternal(filesAttachments);
    }

    /// <summary>
    /// Returns false when the attributes cannot be read, for example for a missing path. Such a
    /// path is then treated as a file, and its size stays 0 in FileAttachmentSource.
    /// </summary>
    public bool IsFolder(string fileName)
    {
        try
        {
            return File.GetAttributes(fileName).HasFlag(FileAttributes.Directory);
        }
        catch (Exception)
        {
            return false;
        }
    }
    /// <summary>
    /// Gatekeeper for file-like sources. If the subscription is not exactly Premium and any file
    /// name ends with .eml, the whole batch is refused and the premium dialog is shown; otherwise
    /// the batch goes on to the generic overload. The EndsWith check uses the default comparison,
    /// which is case-sensitive and culture-aware. Example: notes.txt plus thread.eml for a Free
    /// user attaches nothing.
    /// </summary>
    private async Task AttachInternal(IEnumerable<IFileAttachmentSource> filesAttachments)
    {
        if (userManager.User.SubscriptionType != SubscriptionType.Premium && filesAttachments.Any(f => f.FileName.EndsWith(".eml")))
        {
            this.ShowPremiumDialog.RaiseAsync(new LockedPremiumFeature() { FeatureId = "Attach Mail" }).Forget(this.logger);
        }
        else
        {
            await this.AttachInternal((IEnumerable<IAttachmentSource>)filesAttachments);
        }
    }

    /// <summary>
    /// Accepts sources in order while enforcing both limits, starting each add right away and
    /// awaiting them all together. The first source that is too large on its own, or that would
    /// push the total past 150 MiB, stops the loop after a notice, but sources accepted before it
    /// are still attached. Example: 100 MiB already attached and sources of 30, 15 and 10 MiB: the
    /// totals become 130 and then 145, and 10 more would make 155, so a notice is shown and only
    /// the first two are added.
    /// </summary>
    private async Task AttachInternal(IEnumerable<IAttachmentSource> attachmentsSource)
    {
        // Send is disabled for the whole batch. The finally block enables it again even when an
        // add fails.
        addingAttachments = true;
        this.SendCommand.RaiseCanExecuteChanged();

        List<Task> attachTasks = new();

        try
        {
            // The running total starts from the sizes already attached, converted to long to match
            // the source sizes.
            long totalSize = Attachments.Sum(a => (long)a.Size);
            foreach (var attachmentSource in attachmentsSource)
            {
                if (attachmentSource.Size > MaxAttachmentSize)
                {
                    Notification notification = new(OfficeStrings.OSM_AttachTooBigFileCaption, OfficeStrings.OSM_AttachTooBigFileMessage);
                    await this.NotificationDialogInteraction.RaiseAsync(notification);
                    break;
                }
                else if (attachmentSource.Size + totalSize > MaxTotalAttachmentSize)
                {
                    Notification notification = new(OfficeStrings.OSM_AttachTooBigTotalSizeCaption, OfficeStrings.OSM_AttachTooBigTotalSizeMessage);
                    await this.NotificationDialogInteraction.RaiseAsync(notification);
                    break;
                }
                totalSize += attachmentSource.Size;
                attachTasks.Add(AddAttachmentAsync(attachmentSource));
            }

            if (attachTasks.Any())
            {
                await Task.WhenAll(attachTasks);
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
            // The exception's message is appended to the notice text. Tasks already started are
            // awaited again before the method ends.
            Notification notification = new(OfficeStrings.OSM_AttachFileErrorCaption, OfficeStrings.OSM_AttachFileErrorMessage + ex.Message);
            await this.NotificationDialogInteraction.RaiseAsync(notification);
            if (attachTasks.Any())
            {
                await Task.WhenAll(attachTasks);
            }
        }
        finally
        {
            addingAttachments = false;
            this.SendCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Lets the source add itself to the composition, then creates the view model, so a view model
    /// only appears once its part exists.
    /// </summary>
    private async Task AddAttachmentAsync(IAttachmentSource attachmentSource)
    {
        MailCompositionPart attachment = await attachmentSource.AttachTo(MailMessageComposition);
        this.AddAttachmentViewModel(attachment);
    }

    /// <summary>
    /// Unlike AddAttachment, which the load uses, this copies the removable flag from
    /// CanRemoveAttachments, sets the displayed size from the part and stamps
    /// AttachmentsChangeDate.
    /// </summary>
    private void AddAttachmentViewModel(MailCompositionPart attachment)
    {
        MailAttachmentViewModel attachmentViewModel = mailAttachmentViewModelFactory(sequenceNumber, attachment);
        attachmentViewModel.CanRemove = CanRemoveAttachments;
        attachmentViewModel.Size = (ulong)attachment.Size;
        Attachments.Add(attachmentViewModel);
        this.AttachmentsChangeDate = DateTime.Now;
    }

    /// <summary>
    /// Turns an entered address into a recipient. An existing recipient is returned unchanged and
    /// null gives null. An address that fails validation but has text and no name is looked up as a
    /// group name, and becomes a group recipient when such a group exists. Example: typing a
    /// group's name, which is not a valid address, yields that group; invalid text that matches no
    /// group stays an invalid plain recipient.
    /// </summary>
    public RecipientViewModel GetRecipientViewModel(IEmailAddress emailAddress)
    {
        RecipientViewModel recipientViewModel = null;

        if (emailAddress is RecipientViewModel rvm)
        {
            recipientViewModel = rvm;
        }
        else if (emailAddress is not null)
        {
            RecipientViewModel newRvm = new(emailAddress.Address, emailAddress.Name);
            if (!newRvm.IsValid && !string.IsNullOrEmpty(emailAddress.Address) && string.IsNullOrEmpty(emailAddress.Name))
            {
                IAccountGroup group = this.application.GetGroupsByName(emailAddress.Address).FirstOrDefault();

                if (group is not null)
                {
                    newRvm = new RecipientViewModel(group);
                }
            }

            recipientViewModel = newRvm;
        }

        return recipientViewModel;
    }

    /// <summary>
    /// Queues Send on the dispatcher and returns immediately. Anything Send throws is logged there.
    /// </summary>
    private void OnSendExecuted()
    {
        _ = this.dispatcher.InvokeAsync(async () =>
        {
            try
            {
                await Send();
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex);
            }
        });
    }

    /// <summary>
    /// Applies the validation rules first and does nothing if any fail. Otherwise it asks for any
    /// needed confirmations, saves and queues the message, closes the window once it is queued, and
    /// then asks the selected account to send its outbox. The outbox call runs whenever no
    /// exception escapes, even if nothing was queued. A TimeoutException shows a send-error notice;
    /// other exceptions reach OnSendExecuted's log.
    /// </summary>
    private async Task Send()
    {
        ApplyValidationRules();
        if (!HasErrors)
        {
            try
            {
                // Set before the confirmation dialogs, so a close attempt during them skips the
                // save prompt.
                sendCommandExecuting = true;

                SendCanceledReason reason = await GetSendCancellationReason();
                if (reason == SendCanceledReason.None)
                {
                    bool isSent = false;
                    try
                    {
                        using (new PerformanceMonitor(logger, $"{nameof(SendMessageAsync)}"))
                        {
                            isSent = await SendMessageAsync();
                        }
                    }
                    finally
                    {
                        if (isSent)
                        {
                            // With forceClose set, HandleWindowClosingAsync skips the save prompt
                            // when the window closes.
                            forceClose = true;
                            await this.CloseInteraction.RaiseAsync();
                        }
                    }

                    await this.SelectedMailAccount.SendOutboxMessages();
                }
            }
            catch (TimeoutException)
            {
                Notification notification = new(OfficeStrings.OSM_ComposeMailSendErrorTitle, OfficeStrings.OSM_ComposeMailSendErrorMessage);
                await this.NotificationDialogInteraction.RaiseAsync(notification);
            }
            finally
            {
                sendCommandExecuting = false;
            }
        }
    }

    private async Task<bool> AskForSendConfirmationForInvalidSubject()
    {
        Notification notification = new(InternationalStrings.OSM_DialogCaption, OfficeStrings.OSM_InvalidSubjectMessage);
        return await this.ConfirmationSendInteraction.RaiseAsync(notification) == MessageBoxResult.Yes;
    }

    /// <summary>
    /// Checks in a fixed order and stops at the first refusal. A blank subject needs a Yes, then
    /// the To, Cc and Bcc recipients are validated as a whole, and then checked for any single
    /// invalid one. Union drops recipients that are equal under the view model's equality. Example:
    /// a subject of "  " answered with No returns InvalidSubject, and no recipient dialog appears.
    /// </summary>
    private async Task<SendCanceledReason> GetSendCancellationReason()
    {
        SendCanceledReason result = SendCanceledReason.None;

        if (string.IsNullOrWhiteSpace(Subject))
        {
            if (!await AskForSendConfirmationForInvalidSubject())
            {
                result = SendCanceledReason.InvalidSubject;
            }
        }

        if (result == SendCanceledReason.None)
        {
            var recipients = To.Union(Cc).Union(Bcc).ToList();

            // If the whole-list check fails, its own notification is shown. If it passes but some
            // recipient is invalid, a generic invalid-recipient message is shown.
            if (await TryValidateAllRecipients(recipients))
            {
                if (!await TryValidateAnyInvalidRecipient(recipients))
                {
                    result = SendCanceledReason.ThereAreAtLeastOneInvalidRecipient;
                }
            }
            else
            {
                result = SendCanceledReason.AllRecipientsAreInvalid;
            }
        }

        return result;
    }

    private async Task<bool> TryValidateAllRecipients(List<RecipientViewModel> recipients)
    {
        if (!composeEmailValidator.ValidateAllRecipients(recipients, out var invalidRecipientsNotification))
        {
            await this.NotificationDialogInteraction.RaiseAsync(invalidRecipientsNotification);
            return false;
        }

        return true;
    }

    private async Task<bool> TryValidateAnyInvalidRecipient(List<RecipientViewModel> recipients)
    {
        // The validator's notification is replaced by a fixed caption and message before it is
        // shown.
        if (!composeEmailValidator.ValidateAnyInvalidRecipient(recipients, out var notification))
        {
            notification = new(InternationalStrings.OSM_DialogCaption, OfficeStrings.OSM_InvalidRecipientMessage);
            await this.NotificationDialogInteraction.RaiseAsync(notification);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds the editing state from a context. For a fresh message, composition data is computed
    /// from the new and replied-to items; when the context carries metadata, saved data is restored
    /// instead and the editor opens in Edit mode. It then selects the outgoing account, creates the
    /// composition and fills the editor context, including any calendar events. Subject,
    /// importance, reply headers and extra headers are copied into both this view model and the
    /// composition, followed by the recipients, parts and any messages to attach. Only after all of
    /// that are isLoaded set and auto save attempted.
    /// </summary>
    private async Task LoadMessageAsync(MailCompositionContext context)
    {
        if (context != null)
        {
            using (new PerformanceMonitor(logger, $"{nameof(ComposeEmailViewModel)}.{nameof(this.LoadMessageAsync)}"))
            {
                NewMessage = context.NewMessage;
                InReplyOfMessage = context.InReplyOfMessage;

                MailCompositionData compositionData;
                if (context.CompositionMetadata is null)
                {
                    compositionData = await this.application.MailComposition.GetMailCompositionDataAsync(NewMessage, InReplyOfMessage, context.MailComposeType);
                }
                else
                {
                    // Restoring reads NewMessage.Id, so a context that carries metadata must also
                    // carry NewMessage.
                    compositionData = await this.application.MailComposition.LoadMailCompositionDataAsync(NewMessage.Id, context.CompositionMetadata);
                }

                this.SourceAccount = context.OutgoingAccount;
                // The account is selected before MailMessageComposition exists. From and Sender
                // stay empty because isLoaded is still false.
                SelectAccount(application.GetMailAccount(SourceAccount));

                MailEditorContext mailEditorContext = new();
                // From here on, the collection handlers mirror recipient edits into this
                // composition.
                this.MailMessageComposition = this.mailMessageCompositionFactory(context.NewMessage);

                mailEditorContext.MailMessageComposition = this.MailMessageComposition;

                mailEditorContext.OutgoingAccount = context.OutgoingAccount;
                mailEditorContext.CanEditContent = true;
                // A restored message is edited as saved rather than rebuilt as a reply or forward.
                // The composition itself still gets the context's compose type further down.
                mailEditorContext.MailComposeType = context.CompositionMetadata is null ? context.MailComposeType : MailComposeType.Edit;
                mailEditorContext.InReplyOfMessage = context.InReplyOfMessage;
                mailEditorContext.NewMessage = context.NewMessage;
                mailEditorContext.IsRightToLeft = RightToLeftSupport.FlowDirection == FlowDirection.RightToLeft;

                // A forwarding header carrying a message id selects the invitation-forward path.
                // Without it, calendar events come from the static bodies of calendar type.
                string forwardingMessageId = compositionData.AdditionalHeaders?.Where(h => h.Key == "X-OSM-ImipForward")?.Select(h => h.Value)?.FirstOrDefault();
                if (string.IsNullOrEmpty(forwardingMessageId))
                {
                    foreach (AccountMessagePartId staticBodyId in compositionData.StaticBodies)
                    {
                        var account = application.GetAccount<IMailAccount>(staticBodyId.Account);
                        if (account is not null)
                        {
                            var part = account.MessageParts.GetMessagePart(staticBodyId.MessagePartId);
                            // When several static bodies are calendar parts, the last one's events
                            // are kept, because each assignment replaces the list.
                            if (part is not null && part.Types.HasFlag(Common.Enums.MailMessagePartTypes.TextCalendar))
                            {
                                var content = account.MessageParts.GetCalendarPartContent(part.Id);
                                mailEditorContext.CalendarEvents = content.Events.ToList();
                            }
                        }

                    }
                }
                else if (ulong.TryParse(forwardingMessageId, out ulong calendarMessageId))
                {
                    string forwardingEventRecurrenceId = compositionData.AdditionalHeaders?.Where(h => h.Key == "X-OSM-ImipForward-NewOccurrence-RecurrenceId")?.Select(h => h.Value)?.FirstOrDefault();

                    // The recurrence id stays 0 when its header is missing or does not parse, and
                    // 0 is passed on as is.
                    long recurrenceId = 0;
                    if (!string.IsNullOrEmpty(forwardingEventRecurrenceId))
                    {
                        long.TryParse(forwardingEventRecurrenceId, out recurrenceId);
                    }

                    var calendarEvent = application.GetMeetingInformation(
                        context.OutgoingAccount,
                        calendarMessageId,
                        recurrenceId);

                    // The event is given the REQUEST method, the iCalendar method for sending an
                    // invitation.
                    calendarEvent.Method = "REQUEST";
                    mailEditorContext.CalendarEvents = new List<ICalendarEvent> { calendarEvent };
                }

                // Assigned after CalendarEvents is filled, so the single change notification
                // carries the complete context.
                MailEditorContext = mailEditorContext;

                MimeMessageId = compositionData.MessageId;
                this.MailMessageComposition.MessageId = compositionData.MessageId;

                this.MailMessageComposition.ComposeType = context.MailComposeType;

                Subject = compositionData.Subject;
                this.MailMessageComposition.Subject = compositionData.Subject;

                Importance = compositionData.Importance;
                this.MailMessageComposition.Importance = compositionData.Importance;

                InReplyTo = compositionData.InReplyTo;
                this.MailMessageComposition.InReplyTo = compositionData.InReplyTo;
                this.MailMessageComposition.References = compositionData.References;
                foreach (KeyValuePair<string, string> headerPair in compositionData.AdditionalHeaders)
                {
                    this.MailMessageComposition.AddAdditionalHeader(headerPair.Key, headerPair.Value);
                }

                // Addresses and group references are merged per type. Because the collections are
                // already wired, each Add also inserts the address into the composition.
                foreach (RecipientViewModel from in this.CreateRecipientViewModels(compositionData.From, compositionData.AddressGroupMetadatas.Where(x => x.Type == MailMessageSummaryAddressTypes.From)))
                {
                    From.Add(from);
                }

                foreach (RecipientViewModel sender in this.CreateRecipientViewModels(compositionData.Sender, compositionData.AddressGroupMetadatas.Where(x => x.Type == MailMessageSummaryAddressTypes.Sender)))
                {
                    Sender.Add(sender);
                }

                foreach (RecipientViewModel to in this.CreateRecipientViewModels(compositionData.To, compositionData.AddressGroupMetadatas.Where(x => x.Type == MailMessageSummaryAddressTypes.To)))
                {
                    To.Add(to);
                }

                foreach (RecipientViewModel cc in this.CreateRecipientViewModels(compositionData.Cc, compositionData.AddressGroupMetadatas.Where(x => x.Type == MailMessageSummaryAddressTypes.Cc)))
                {
                    Cc.Add(cc);
                }

                foreach (RecipientViewModel bcc in this.CreateRecipientViewModels(compositionData.Bcc, compositionData.AddressGroupMetadatas.Where(x => x.Type == MailMessageSummaryAddressTypes.Bcc)))
                {
                    Bcc.Add(bcc);
                }

                // Cc is always shown after a load. Bcc is shown only when the loaded message has
                // Bcc recipients.
                CcVisible = true;
                BccVisible = this.Bcc.Count > 0;

                lastSavedDraftMessage = compositionData.LastSavedDraftMessage;

                // Parts are added back from their stored ids. The returned parts are ignored
                // because the view models are built afterwards from the composition's own lists.
                foreach (AccountMessagePartId staticBody in compositionData.StaticBodies)
                {
                    _ = await MailMessageComposition.AddStaticBodiesAsync(staticBody);
                }

                foreach (AccountMessagePartId attachment in compositionData.Attachments)
                {
                    _ = await MailMessageComposition.AddAttachmentAsync(attachment);
                }

                foreach (AccountMessagePartId nonAttachment in compositionData.NonAttachments)
                {
                    _ = await MailMessageComposition.AddInlineAttachmentAsync(nonAttachment);
                }
                // AddAttachments rebuilds the list in bulk without stamping AttachmentsChangeDate,
                // so loaded attachments do not count as changes.
                this.AddAttachments(this.MailMessageComposition.Attachments);
                this.NonAttachmentParts.AddRange(this.MailMessageComposition.InlineAttachments.Select(inlineAttachment => this.CreateMailAttachmentViewModel(inlineAttachment)).ToList());

                // Messages to attach go through the normal path, including the premium and size
                // checks. They stamp AttachmentsChangeDate before the snapshot in
                // TryUpdateCompositionDataAndStartAutoSave, so they become part of the baseline.
                await AttachMailMessages(context.Rfc822Messages);

                // Set last, so SendCommand and auto save only ever see a fully loaded message.
                this.isLoaded = true;
                this.SendCommand.RaiseCanExecuteChanged();
                this.TryUpdateCompositionDataAndStartAutoSave();
            }
        }
    }

    /// <summary>
    /// Raises the attachment events once before and once after the bulk load, and suppresses them
    /// in between so each Add does not notify separately.
    /// </summary>
    private void AddAttachments(IEnumerable<MailCompositionPart> mailAttachments)
    {
        loadingAttachments = true;
        RaiseAttachmentRelatedEvents();
        surpressAttachmentsEvents = true;

        Attachments.Clear();
        foreach (MailCompositionPart attachment in mailAttachments)
        {
            this.AddAttachment(attachment);
        }

        loadingAttachments = false;
        surpressAttachmentsEvents = false;
        RaiseAttachmentRelatedEvents();
    }

    /// <summary>
    /// Loaded attachments are always removable. Their size and change date are left as the factory
    /// sets them.
    /// </summary>
    private void AddAttachment(MailCompositionPart attachment)
    {
        MailAttachmentViewModel attachmentViewModel = mailAttachmentViewModelFactory(sequenceNumber, attachment);
        attachmentViewModel.CanRemove = true;
        Attachments.Add(attachmentViewModel);
    }

    private MailAttachmentViewModel CreateMailAttachmentViewModel(MailCompositionPart mailAttachment)
    {
        return mailAttachmentViewModelFactory(sequenceNumber, mailAttachment);
    }

    private RecipientViewModel CreateMailMessageAddressViewModel(MailMessageSummaryAddress mailAddress)
    {
        // The validation result is discarded. The recipient is built from the name and address
        // alone, with null for the first two constructor arguments.
        _ = this.composeValidator.IsValidEmailAddress(mailAddress.Address);
        return new RecipientViewModel(null, null, mailAddress.Name, mailAddress.Address);
    }

    /// <summary>
    /// Saves under the lock. If a draft item was written, it moves that item to the outbox and
    /// deletes the draft that existed before this send. For replies and forwards it also flags the
    /// original message and syncs its folder, and then it stores the recipients in the address
    /// book. Returns false when nothing was saved, for example when some parts are not fully
    /// downloaded.
    /// </summary>
    private async Task<bool> SendMessageAsync()
    {
        bool sendSuccessful = false;

        // Captured before saving, because SaveMessageAsync overwrites lastSavedDraftMessage with
        // the new item.
        var messageToDelete = lastSavedDraftMessage;

        ulong savedMessageId;

        await saveAsyncLock.WaitAsync();
        try
        {
            savedMessageId = await SaveMessageAsync();
        }
        finally
        {
            saveAsyncLock.Release();
        }

        if (savedMessageId > 0)
        {
            this.SelectedMailAccount.MailMessages.MoveToOutbox(savedMessageId);

            sendSuccessful = true;

            this.DeleteDraft(messageToDelete);

            if (Context.MailComposeType == MailComposeType.Reply ||
                Context.MailComposeType == MailComposeType.ReplyAll ||
                Context.MailComposeType == MailComposeType.Forward)
            {
                if (Context.InReplyOfMessage is not null)
                {
                    IMailAccount mailAccount = this.mailApplication.GetMailAccount(InReplyOfMessage.Account);
                    if (mailAccount is not null)
                    {
                        if (Context.MailComposeType == MailComposeType.Reply || Context.MailComposeType == MailComposeType.ReplyAll)
                        {
                            // SetAnsweredFlag returns the folder to sync. A 0 id makes
                            // BeginSyncFolder do nothing.
                            ulong folderId = mailAccount.MailMessages.SetAnsweredFlag((ulong)Context.InReplyOfMessage.Id);

                            // in case of IMAP the answered flag and recent flags are set on the server 
                            // and then we clear the recent flag because IMAP can not do it itself
                            // we clear this flag in order to prevent the app from 
                            // missing other messages that arrive before starting the sync        
                            if (mailAccount.ProtocolType == Organizer.Common.Enums.ProtocolType.Imap)
                            {
                                mailAccount.MailMessages.ClearFlags(
                                new ulong[] { (ulong)Context.InReplyOfMessage.Id },
                                MailMessageFlags.Recent);
                            }

                            BeginSyncFolder(mailAccount, folderId);
                        }
                        else if (Context.MailComposeType == MailComposeType.Forward)
                        {
                            ulong folderId = mailAccount.MailMessages.SetForwardedFlag((ulong)Context.InReplyOfMessage.Id);

                            if (mailAccount.ProtocolType == Organizer.Common.Enums.ProtocolType.Imap)
                            {
                                mailAccount.MailMessages.ClearFlags(
                                new ulong[] { (ulong)Context.InReplyOfMessage.Id },
                                MailMessageFlags.Forwarded);
                            }

                            BeginSyncFolder(mailAccount, folderId);
                        }
                    }
                }
            }

            // Passes the saved item's id, so the addresses of this message are stored for the
            // selected account.
            application.SaveMailAddressesToAddressBook(
                this.SelectedMailAccount.Account,
                new ulong[] { savedMessageId });
        }

        return sendSuccessful;
    }

    /// <summary>
    /// Copies the current UI state into the composition and persists the working data. The state
    /// covers body, message id, subject, importance, In-Reply-To and the account's Reply-To. It
    /// then deep-clones the composition so the saves work on a stable copy. The updaters run only
    /// when every existing part has its content, and the draft save runs only after a successful
    /// temp save. Any updater exception becomes a MailCompositionException. Returns the draft
    /// item's id, or 0; both callers hold saveAsyncLock around it.
    /// </summary>
    private async Task<ulong> SaveMessageAsync()
    {
        AccountItem savedMessage = null;

        MailMessageComposition.Body = ContentProvider?.GetContent();
        MailMessageComposition.MessageId = MimeMessageId;
        MailMessageComposition.Subject = Subject;

        MailMessageComposition.Importance = Importance;

        MailMessageComposition.InReplyTo = InReplyTo;

        // A configured Reply-To replaces any existing Reply-To addresses. An empty setting leaves
        // them untouched.
        string replyTo = SelectedMailAccount.Settings.ReplyToAddress;
        if (!string.IsNullOrEmpty(replyTo))
        {
            MailMessageComposition.ClearAddresses(MailMessageSummaryAddressTypes.ReplyTo);
            MailMessageComposition.AddAddress(new MailMessageAddress(replyTo, string.Empty), MailMessageSummaryAddressTypes.ReplyTo);
        }

        UpdateCompositionData();

        ICompositionMailMessage immutableMailMessageComposition = MailMessageComposition.DeepCloneMailMessageComposition();

        IMailCompositionService mailCompositionService = this.application.MailComposition;

        // Union drops a part that appears in both lists, and parts with id 0 are left out of the
        // content check.
        var attachmentsToComposite = Attachments.Union(this.NonAttachmentParts)
            .Where(p => p.Id > 0) // consider to include only existing attachments
            .Select(p => p.MailAttachment).ToArray();

        bool allPartsHaveContent = false;

        using (new PerformanceMonitor(logger, $"{nameof(mailCompositionService)}.{nameof(mailCompositionService.AllPartsHaveContentAsync)}"))
        {
            allPartsHaveContent = await mailCompositionService.AllPartsHaveContentAsync(attachmentsToComposite);
        }

        if (allPartsHaveContent)
        {
            ICompositionMailMessageService tempMessageUpdater = this.tempMailMessageUpdaterFactory(NewMessage);
            var draftMessageUpdater = this.draftMailMessageUpdaterFactory(NewMessage, this.SelectedMailAccount?.Account);
            try
            {
                SaveCompositionMailMessageResult tempSaveResult = null;
                using (new PerformanceMonitor(logger, $"{nameof(tempMessageUpdater)}.{nameof(tempMessageUpdater.SaveAsync)}"))
                {
                    tempSaveResult = await tempMessageUpdater.SaveAsync(immutableMailMessageComposition);
                }
                // When the temp save is not successful, savedMessage stays null and the method
                // returns 0.
                if (tempSaveResult.Successfull)
                {
                    using (new PerformanceMonitor(logger, $"SaveDraftMessage PerfMonitor"))
                    {
                        SaveCompositionMailMessageResult result = await draftMessageUpdater.SaveAsync(immutableMailMessageComposition);
                        savedMessage = result.AccountMessage;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new MailCompositionException(ex);
            }

            // Subject, recipients and importance come from the clone, so edits made to them during
            // the awaits still count as changes later. The editor and attachment dates are read at
            // this point.
            lastSavedDraftMessageMetadata.UpdateFrom(immutableMailMessageComposition, this);
            lastSavedDraftMessage = savedMessage;
            this.UpdateCompositionData();
        }
        else
        {
            Notification notification = new(OfficeStrings.OSM_ComposeMailMessageNotFullyDownloadedErrorTitle, OfficeStrings.OSM_ComposeMailMessageNotFullyDownloadedErrorMessage);
            // The not-fully-downloaded error is shown without awaiting, so the caller continues at
            // once and receives 0.
            _ = this.ErrorDialogInteraction.RaiseAsync(notification).Forget(QuareFen.ErrorHandler.DoNothing);
        }

        return (ulong)(savedMessage is not null ? savedMessage.Id : 0);
    }

    /// <summary>
    /// Deletes the previous draft only when it has a positive id and belongs to the currently
    /// selected account. After an account switch, a draft under the old account is left in place.
    /// </summary>
    private void DeleteDraft(AccountItem messageToDelete)
    {
        if (messageToDelete != null && messageToDelete.Id > 0 && this.SelectedMailAccount.Account == messageToDelete.Account)
        {
            IMailAccount account = this.mailApplication.GetAccount<IMailAccount>(messageToDelete.Account);
            if (account != null)
            {
                ulong folderId = account.MailMessages.MarkDraftAsDeleted((ulong)messageToDelete.Id);
                BeginSyncFolder(account, folderId);
            }
        }
    }

    private void OnSaveExecuted()
    {
        this.SaveAsync().Forget(this.logger);
    }

    /// <summary>
    /// Used by both manual and automatic saves. Under the lock, it saves only when HasChanges
    /// reports changes, moves the new item into Drafts, syncs that folder, deletes the previous
    /// draft and clears the context's ask-to-save flag. A MailCompositionException is logged and
    /// reported; other exceptions propagate after the lock is released. Returns true only when a
    /// draft item was written.
    /// </summary>
    private async Task<bool> SaveAsync()
    {
        try
        {
            await saveAsyncLock.WaitAsync();
            bool saveSuccessful = false;
            if (HasChanges())
            {
                var messageToDelete = lastSavedDraftMessage;
                try
                {
                    ulong savedMessageId = await SaveMessageAsync();
                    if (savedMessageId > 0)
                    {
                        saveSuccessful = true;
                        ulong folderId = this.SelectedMailAccount.MailMessages.MoveToDrafts(savedMessageId);
                        BeginSyncFolder(this.SelectedMailAccount, folderId);
                        this.DeleteDraft(messageToDelete);
                        // Once the message is saved, the context no longer forces HasChanges to
                        // report true.
                        this.Context.ShouldAskToSaveWithoutChanges = false;
                    }
                }
                catch (MailCompositionException ex)
                {
                    logger.LogError(ex);
                    Notification notification = new(OfficeStrings.OSM_ComposeMailSaveErrorTitle, OfficeStrings.OSM_ComposeMailSaveErrorMessage);
                    _ = this.ErrorDialogInteraction.RaiseAsync(notification).Forget(QuareFen.ErrorHandler.DoNothing);
                }
            }

            return saveSuccessful;
        }
        finally
        {
            saveAsyncLock.Release();
        }
    }

    /// <summary>
    /// The size is read once at construction. If the file cannot be read, it stays 0 and passes the
    /// size checks in AttachInternal.
    /// </summary>
    private class FileAttachmentSource : IFileAttachmentSource
    {
        public FileAttachmentSource(string fileName)
        {
            this.FileName = fileName;

            try
            {
                this.Size = new FileInfo(fileName).Length;
            }
            catch (Exception)
            {
            }
        }

        public long Size { get; }

        public string FileName { get; }

        public Task<MailCompositionPart> AttachTo(IMailMessageComposition composition)
        {
            return composition.AddAttachmentAsync(new FileInfo(this.FileName));
        }
    }

    /// <summary>
    /// This is itself the AccountItem the composition receives. It carries the message reference
    /// plus the name and size used by the .eml and size checks.
    /// </summary>
    private class Rfc822AttachmentSource : AccountItem, IFileAttachmentSource
    {
        public Rfc822AttachmentSource(Account account, int messageId, string fileName, long size)
            : base(account, messageId)
        {
            this.Size = size;
            this.FileName = fileName;
        }

        public long Size { get; }
        public string FileName { get; }

        public Task<MailCompositionPart> AttachTo(IMailMessageComposition composition)
        {
            return composition.AddRfc822AttachmentAsync(this);
        }
    }

    /// <summary>
    /// This is itself a composition part, so attaching registers this instance directly and returns
    /// it without asynchronous work.
    /// </summary>
    private class MailMessagePartAttachmentSource : MailCompositionPart, IAttachmentSource
    {
        public MailMessagePartAttachmentSource(Account account, int messagePartId, string contentId, long size, string mimeType, string fileName, MailMessagePartTypes type)
            : base(account, (ulong)messagePartId, contentId, size, mimeType, fileName, type)
        {
        }

        public MailMessagePartAttachmentSource(Account account, MailMessagePart messagePart)
            : base(account, messagePart, true)
        {
        }

        public Task<MailCompositionPart> AttachTo(IMailMessageComposition composition)
        {
            composition.AddAttachment(this);
            return Task.FromResult<MailCompositionPart>(this);
        }

        /// <summary>
        /// The explicit implementation exposes the part's own Size to the size checks through the
        /// interface.
        /// </summary>
        long IAttachmentSource.Size => base.Size;
    }

    /// <summary>
    /// The common shape AttachInternal works with: a size for the limits and a way to add itself to
    /// a composition.
    /// </summary>
    private interface IAttachmentSource
    {
        long Size { get; }

        Task<MailCompositionPart> AttachTo(IMailMessageComposition composition);
    }

    /// <summary>
    /// File-like sources add a name, which AttachInternal inspects for the .eml suffix.
    /// </summary>
    private interface IFileAttachmentSource : IAttachmentSource
    {
        string FileName { get; }
    }

    /// <summary>
    /// Every 3 seconds the timer hands work to the dispatcher. Each tick rewrites the working copy
    /// when there are temp changes, runs language detection at most every 7 seconds when there are
    /// draft changes, and saves a draft at most every 30 seconds. The timer is stopped while a tick
    /// runs and restarted afterwards, so ticks never overlap, even when a save takes longer than
    /// the interval.
    /// </summary>
    private class ComposeWindowAutoSaver
    {
        private readonly ILogger logger;
        private readonly IDispatcher dispatcher;
        private readonly ComposeEmailViewModel model;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the handler
        /// marshals its work to the dispatcher.
        /// </summary>
        private readonly System.Timers.Timer backupTimer = new()
        {
            Interval = 3000
        };
        /// <summary>
        /// Both are null until the first attempt, so the first tick always tries both steps. Each
        /// is stamped after its step finishes, so the intervals run from the end of the previous
        /// attempt.
        /// </summary>
        private DateTime? lastSaveDraftAttempt;
        private DateTime? lastLanguageDetectionAttempt;

        public ComposeWindowAutoSaver(ILogger logger, IDispatcher dispatcher, ComposeEmailViewModel model)
        {
            this.logger = logger;
            this.dispatcher = dispatcher;
            this.model = model;
        }

        /// <summary>
        /// Stop unsubscribes the handler, so Start can be called again after Stop.
        /// </summary>
        public void Start()
        {
            this.backupTimer.Elapsed += BackupTimer_Elapsed;
            this.backupTimer.Start();
        }

        public void Stop()
        {
            this.backupTimer.Stop();
            this.backupTimer.Elapsed -= BackupTimer_Elapsed;
        }

        /// <summary>
        /// Disposes the timer. A tick already queued on the dispatcher then cannot restart it, and
        /// the ObjectDisposedException catch absorbs that.
        /// </summary>
        public void Destroy()
        {
            this.backupTimer.Dispose();
        }

        /// <summary>
        /// Example with ticks at 0, 3, 6, 9 seconds and so on: language detection runs at about 0
        /// and 9 seconds, and the draft save runs at about 0 and 30 seconds. The times drift later
        /// by however long each tick's work takes.
        /// </summary>
        private void BackupTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.backupTimer.Stop();
            _ = dispatcher.InvokeAsync(async () =>
            {
                try
                {
                    if (model.HasTempChanges())
                    {
                        // Temp changes are measured against the snapshot that
                        // UpdateCompositionData refreshes, so the working copy is rewritten only
                        // when something changed since the last write.
                        model.UpdateCompositionData();
                    }

                    if (!this.lastLanguageDetectionAttempt.HasValue || DateTime.Now - this.lastLanguageDetectionAttempt.Value >= TimeSpan.FromSeconds(7))
                    {
                        if (model.HasChanges())
                        {
                            _ = await this.model.SpellCheckViewModel.DetectLanguageAsync();
                        }

                        this.lastLanguageDetectionAttempt = DateTime.Now;
                    }

                    if (!this.lastSaveDraftAttempt.HasValue || DateTime.Now - this.lastSaveDraftAttempt.Value >= TimeSpan.FromSeconds(30))
                    {
                        if (model.HasChanges())
                        {
                            // SaveAsync takes the save lock, so an auto save waits for a running
                            // manual save or send.
                            _ = await this.model.SaveAsync();
                        }

                        this.lastSaveDraftAttempt = DateTime.Now;
                    }
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex);
                }
                finally
                {
                    try
                    {
                        // Restarting in finally keeps the cycle going after errors. A timer
                        // disposed by OnClosing throws here, and that exception is ignored.
                        this.backupTimer.Start();
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            });
        }
    }

    /// <summary>
    /// Synchronizes the client to the server to see if there are any changes
    /// after the draft message is moved to Drafts/Deleted folder.
    /// </summary>
    /// <param name="mailAccount">The (client) mail account.</param>
    /// <param name="folderId">The folder identifier.</param>
    private void BeginSyncFolder(IMailAccount mailAccount, ulong folderId)
    {
        // A folder id of 0 means there is nothing to sync. The sync runs in the background at
        // critical priority, and failures are logged.
        if (folderId > 0)
        {
            mailAccount.SyncFolderClientToServerAsync(folderId, Organizer.Core.Enums.ExecutionPriority.Critical).Forget(logger);
        }
    }

    /// <summary>
    /// Determines whether the message has changed since the last draft save.
    /// </summary>
    private bool HasChanges()
    {
        // Returns true unconditionally while the context asks to save even without changes.
        // Otherwise it compares against the draft snapshot, and an error in the comparison is
        // logged and reported as no changes.
        if (this.Context.ShouldAskToSaveWithoutChanges)
        {
            return true;
        }

        bool hasError = false;

        try
        {
            hasError = HasChangesInternal(lastSavedDraftMessageMetadata);
        }
        catch (Exception e)
        {
            this.logger.LogError(e);
        }

        return hasError;
    }

    /// <summary>
    /// Makes the same comparison against the temp snapshot. Only the auto saver uses it, to decide
    /// whether to rewrite the working copy.
    /// </summary>
    private bool HasTempChanges()
    {
        bool hasError = false;

        try
        {
            hasError = HasChangesInternal(lastSavedTempMessageMetadata);
        }
        catch (Exception e)
        {
            this.logger.LogError(e);
        }

        return hasError;
    }

    /// <summary>
    /// Reports no changes only when the subject, the ordered To, Cc and Bcc lists, the selected
    /// account and the importance all match the snapshot, and neither the editor nor the
    /// attachments changed after it. A change date counts when it exists and the snapshot has none
    /// or an earlier one. Example: an editor change at 10:00:05 against a snapshot date of 10:00:00
    /// means changed, while no editor date at all means unchanged for that part.
    /// </summary>
    private bool HasChangesInternal(SavedMessageMetadata savedMessageMetadata)
    {
        bool hasChanges = false;
        if (savedMessageMetadata is not null)
        {
            var editorLastChangeDate = this.MailEditorInteractions?.GetLastChangeDate();
            if (this.Subject == savedMessageMetadata.Subject &&
                !HaveAddressesChanged(this.To.Select(addr => new MailMessageSummaryAddress() { Name = addr.Name, Address = addr.Address }), savedMessageMetadata.To) &&
                !HaveAddressesChanged(this.Cc.Select(addr => new MailMessageSummaryAddress() { Name = addr.Name, Address = addr.Address }), savedMessageMetadata.Cc) &&
                !HaveAddressesChanged(this.Bcc.Select(addr => new MailMessageSummaryAddress() { Name = addr.Name, Address = addr.Address }), savedMessageMetadata.Bcc) &&
                !(editorLastChangeDate.HasValue && (!savedMessageMetadata.EditorLastChangeDate.HasValue || editorLastChangeDate.Value > savedMessageMetadata.EditorLastChangeDate.Value)) &&
                !(this.AttachmentsChangeDate.HasValue && (!savedMessageMetadata.AttachmentsChangeDate.HasValue || this.AttachmentsChangeDate.Value > savedMessageMetadata.AttachmentsChangeDate.Value)) &&
                this.SelectedAccount.Account == savedMessageMetadata.SelectedAccount &&
                this.Importance == savedMessageMetadata.Importance)
            {
                return false;
            }

            return true;
        }

        return hasChanges;
    }

    /// <summary>
    /// Compares the address strings and the names as separate ordered sequences, so reordering
    /// recipients counts as a change. Example: [a, b] against [b, a] reports a change.
    /// </summary>
    private bool HaveAddressesChanged(IEnumerable<MailMessageSummaryAddress> current, IEnumerable<MailMessageSummaryAddress> original)
    {
        bool hasChanges = false;
        if (!current.Select(a => a.Address).SequenceEqual(original.Select(a => a.Address)) ||
            !current.Select(a => a.Name).SequenceEqual(original.Select(a => a.Name)))
        {
            hasChanges = true;
        }

        return hasChanges;
    }

    /// <summary>
    /// Clears both lists and, once loaded, refills them with the selected account's display name
    /// and address. Clearing raises Reset, which also empties those address types in the
    /// composition before the new entries are inserted.
    /// </summary>
    private void UpdateFromAndSender()
    {
        this.From.Clear();
        this.Sender.Clear();
        if (this.isLoaded && this.SelectedMailAccount is not null)
        {
            From.Add(CreateMailMessageAddressViewModel(new MailMessageSummaryAddress() { Name = this.SelectedMailAccount.DisplayName, Address = this.SelectedMailAccount.MailAddress, Type = MailMessageSummaryAddressTypes.From }));
            Sender.Add(CreateMailMessageAddressViewModel(new MailMessageSummaryAddress() { Name = this.SelectedMailAccount.DisplayName, Address = this.SelectedMailAccount.MailAddress, Type = MailMessageSummaryAddressTypes.Sender }));
        }
    }

    /// <summary>
    /// Writes the current body and composition as the new message's working data, together with
    /// metadata describing its parts and account, then refreshes the temp snapshot. Nothing happens
    /// when no account is selected.
    /// </summary>
    private void UpdateCompositionData()
    {
        if (SelectedAccount is not null)
        {
            MailMessageComposition.Body = ContentProvider?.GetContent();
            this.mailApplication.MailComposition.SaveMailCompositionData(NewMessage, MailMessageComposition, this.GetMetadata(SelectedAccount?.Id ?? 0));

            lastSavedTempMessageMetadata.UpdateFrom(MailMessageComposition, this);
        }
    }

    /// <summary>
    /// Works as a toggle. Choosing the current importance again resets it to Normal; for example,
    /// High then High gives Normal, while High then Low gives Low. A null argument is ignored.
    /// </summary>
    private void OnChangeImportanceExecuted(MailImportance? importance)
    {
        if (importance != null)
        {
            if (Importance != importance)
            {
                Importance = importance.Value;
            }
            else
            {
                Importance = MailImportance.Normal;
            }

            MailMessageComposition.Importance = Importance;
        }
    }

    public SpellCheckViewModel SpellCheckViewModel { get; }

    public UrlChangeHandlerViewModel UrlChangeHandler { get; }

    public MailImportance Importance
    {
        get => importance;
        set
        {
            if (importance != value)
            {
                importance = value;
                RaisePropertyChanged("Importance");
            }
        }
    }

    private string InReplyTo { get; set; }

    public IMailMessageComposition MailMessageComposition { get; private set; }

    /// <summary>
    /// Collects the attachment, inline and static-body part ids, each tagged with its role, plus
    /// references to the new message, the replied-to message and the last draft. Missing reply or
    /// draft references become 0.
    /// </summary>
    private ICompositionMetadata GetMetadata(int selectedAccountId)
    {
        // Message part ids are narrowed from ulong to int for the entities. Union drops duplicate
        // entries.
        var parts = this.MailMessageComposition.Attachments.Select(a => new AccountMessagePartIdEntity(a.Account.Id, (int)a.MessagePartId, CompositionPartType.Attachment))
            .Union(this.MailMessageComposition.InlineAttachments.Select(a => new AccountMessagePartIdEntity(a.Account.Id, (int)a.MessagePartId, CompositionPartType.InlineAttachment)))
            .Union(this.MailMessageComposition.StaticBodies.Select(a => new AccountMessagePartIdEntity(a.Account.Id, (int)a.MessagePartId, CompositionPartType.StaticBody)));

        MailCompositionMetadata result = new MailCompositionMetadata()
        {
            NewMessageId = this.NewMessage.Id,
            NewMessageAccountId = this.NewMessage.Account.Id,
            InReplyOfMessageId = this.InReplyOfMessage?.Id ?? 0,
            InReplyOfMessageAccountId = this.InReplyOfMessage?.Account?.Id ?? 0,
            OutgoingAccountId = selectedAccountId,
            MailComposeType = this.MailMessageComposition.ComposeType,
            MessageParts = new SingleColumnAccountMessagePartIdCollection(parts),
            LastSavedDraftMessageId = this.lastSavedDraftMessage?.Id ?? 0,
            LastSavedDraftAccountId = this.lastSavedDraftMessage?.Account?.Id ?? 0
        };

        return result;
    }

    /// <summary>
    /// Resolved through the application on every access. It is null when no account is selected.
    /// </summary>
    private IMailAccount SelectedMailAccount
    {
        get
        {
            if (this.SelectedAccount is null)
            {
                return null;
            }

            return this.application.GetMailAccount(this.SelectedAccount.Account);
        }
    }

    private enum SendCanceledReason
    {
        None,
        InvalidSubject,
        AllRecipientsAreInvalid,
        ThereAreAtLeastOneInvalidRecipient
    }

    /// <summary>
    /// Builds plain recipients in address-id order, then inserts group recipients at their saved
    /// positions in ascending order, so each position refers to the final list. A position past the
    /// end appends the group instead. A group is skipped when its account is not among the user
    /// accounts, its id is 0, or the group cannot be found. Example: addresses [a, b] and a group
    /// at position 1 give [a, G, b], while a group at position 5 gives [a, b, G].
    /// </summary>
    private IEnumerable<RecipientViewModel> CreateRecipientViewModels(IEnumerable<MailMessageSummaryAddress> addresses, IEnumerable<MailMessageAddressGroupMetadata> addressGroupMetadatas)
    {
        List<RecipientViewModel> result = new();
        if (addresses is not null && addresses.Any())
        {
            foreach (var address in addresses.OrderBy(x => x.Id))
            {
                result.Add(CreateMailMessageAddressViewModel(address));
            }
        }

        foreach (var adressGroupMetadata in addressGroupMetadatas.OrderBy(x => x.Position))
        {
            var account = application.UserAccounts.FirstOrDefault(x => x.Id == adressGroupMetadata.AccountId);
            if (account is not null && adressGroupMetadata.GroupId > 0ul)
            {
                var group = application.GetGroupById(account, adressGroupMetadata.GroupId);
                if (group is not null)
                {
                    var viewModel = new RecipientViewModel(group);
                    try
                    {
                        result.Insert(adressGroupMetadata.Position, viewModel);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        result.Add(viewModel);
                    }
                }
            }
        }

        return result;
    }
}
