/*
 * Drives the compose-mail window. It loads a new, reply, forward or draft message into an editor
 * context, keeps the recipients, attachments and sending account, and turns user commands into
 * calls on the application's mail-composition service. Assigning Context starts LoadMessage, which
 * builds the MailEditorContext and then fills the subject, addresses and parts on the dispatcher.
 * Files, dropped messages and pasted images are written to the composition store before their view
 * models are added. Send validates, confirms, saves through SaveMessage, moves the result to the
 * outbox and starts folder syncs, while Save stores a draft and retires the previous one. The
 * nested ComposeWindowCloser intercepts window closing and offers to save when HasChanges reports
 * edits; the sendCommandExecuting and forceClose flags suppress that prompt during or after a
 * send.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Prism;
using OfficeSuite.Framework.Wpf.Prism.Dialogs;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Localization;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Common.Interfaces;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.MailEditor;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Events;
using OfficeSuite.Mail.Wpf.EventArguments;
using OfficeSuite.Mail.Wpf.Interfaces;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Mail.Wpf.ViewModels.FileMenu;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Cef;
using CefSharp;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Wpf.Attached;
using OfficeSuite.Presentation.Fx;
using MiraLor.Localization;
using MimeKit.Utils;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;
using OfficeSuite.Infrastructure;
using Timer = System.Timers.Timer;
using OfficeSuite.Mail.Wpf.Extensions;
using KeyEventArgs = OfficeSuite.Cef.KeyEventArgs;
using MessageBoxResult = OfficeSuite.Framework.Wpf.Prism.MessageBoxResult;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    /// <summary>
    /// To, Cc, Bcc, From, Sender, Attachments, Subject, HasErrors and the dialog interactions are
    /// not declared here and come from MailBaseViewModel; this class fills and reads them.
    /// </summary>
    public class ComposeEmailViewModel : MailBaseViewModel<ComposeEmailViewModel>, ICloseNotificatable
    {
        #region Constants

        /// <summary>
        /// Per-file limit checked in AttachFiles against FileInfo.Length: 20 * 1024 * 1024 =
        /// 20,971,520 bytes, so a file of exactly that size is still accepted.
        /// </summary>
        private const int MaxAttachmentSize = 20 * 1024 * 1024;
        /// <summary>
        /// Limit on the sum of the new file's size and GetTotalAttachmentsSize: 150 * 1024 * 1024 =
        /// 157,286,400 bytes.
        /// </summary>
        private const int MaxTotalAttachmentSize = 150 * 1024 * 1024;

        #endregion

        #region Fields

        private readonly IComposeValidator composeValidator;
        private readonly IDispatcher dispatcher;
        private readonly IApplication application;
        private readonly Func<Account, AccountViewModel> accountViewModelFactory;
        private readonly ComposeWindowCloser windowCloser;
        private readonly IMailCompositionMessageLoaderFactory mailCompositionMessageLoaderFactory;
        /// <summary>
        /// True while a batch of attachments is being stored. SendCommand's canExecute reads it, so
        /// Send stays disabled until the batch finishes, fails or is rejected.
        /// </summary>
        private bool addingAttachments;
        private bool bccVisible;
        private bool ccVisible;
        /// <summary>
        /// Set whenever an attachment view model is added or removed and cleared by a successful
        /// SaveMessage; HasChanges treats it as unsaved work.
        /// </summary>
        private bool haveAttachmentsChanged;
        /// <summary>
        /// Backs PerformClose, which is set to true after a successful send or when the account the
        /// editor was opened with is removed.
        /// </summary>
        private bool performClose;
        private MailCompositionContext context;
        /// <summary>
        /// Time of the last successful SaveMessage; HasChanges compares it with the editor's last
        /// change time.
        /// </summary>
        private DateTime? lastSaveDate;
        /// <summary>
        /// Message id and account of the most recent stored draft, or of the draft the window was
        /// opened from. Save and SendMessage read the old value so that draft can be marked deleted
        /// once a newer copy exists.
        /// </summary>
        private LastSavedMessageMetadata lastSavedMessageMetadata;
        private IUserManager userManager;
        private AccountViewModel selectedAccount;
        private IClipboard clipboard;

        /// <summary>
        /// Public because ComposeWindowCloser reads it to skip the save prompt while Send is
        /// running; SendCommand's canExecute also reads it.
        /// </summary>
        public bool sendCommandExecuting;

        private MailEditorContext mailEditorContext;
        /// <summary>
        /// Set by the SelectedAccount setter on a user change, and cleared by SelectAccount (a
        /// programmatic selection) and by SaveMessage, so choosing a different sender counts as an
        /// unsaved change.
        /// </summary>
        private bool hasSelectedAccountChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Most services go to the base class. The account list is filled before the commands
        /// exist, and the handlers for user, account and default-account events are weak, so the
        /// application and user manager do not keep this view model alive.
        /// </summary>
        public ComposeEmailViewModel(IApplication application,
                                     IGlobalSettings settings,
                                     IComposeValidator validator,
                                     ILogger logger,
                                     IDispatcher dispatcher,
                                     IInputOutputService ioService,
                                     ILocalization localization,
                                     IExceptionHelper exceptionHelper,
                                     Func<Account, AccountViewModel> accountViewModelFactory,
                                     Func<MailMessagePart, IMailAccount, MailAttachmentViewModel> mailAttachmentViewModelFactory,
                                     IImageLoader imageLoader,
                                     IMailCompositionMessageLoaderFactory mailCompositionMessageLoaderFactory,
                                     IUserManager userManager,
                                     IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory,
                                     Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory,
                                     IClipboard clipboard
                                    )

            : base(application, validator, logger, settings, ioService, localization, exceptionHelper, imageLoader, mailAttachmentViewModelFactory, mailMessageSummaryViewModelFactory, mailMessageViewModelFactory)
        {
            this.dispatcher = dispatcher;
            this.composeValidator = validator;
            // One closer is created per view model and reused for every closing attempt; OnClosing
            // rebinds it to the current event arguments each time.
            this.windowCloser = new ComposeWindowCloser(logger, localization, null);

            this.application = application;
            this.accountViewModelFactory = accountViewModelFactory;
            this.mailCompositionMessageLoaderFactory = mailCompositionMessageLoaderFactory;
            this.userManager = userManager;
            this.clipboard = clipboard;
            this.Accounts = new System.Collections.ObjectModel.ObservableCollection<AccountViewModel>();
            // FillAccounts runs before any Context is set, so SelectedAccount starts as the first
            // account; LoadMessage later replaces it through SelectAccount.
            this.FillAccounts();

            // The predicate is not observed automatically: code that changes addingAttachments
            // calls RaiseCanExecuteChanged so the Send button's enabled state updates.
            SendCommand = new RelayCommand(
                execute: OnSendExecuted,
                canExecute: () => !sendCommandExecuting && !addingAttachments
            );

            // The three recipient boxes share OnCustomItemAdding and differ only in the collection
            // that receives the parsed address.
            OnToCustomItemAddingCommand = new RelayCommand<CustomItemAddedEventArgs>((customItem) => OnCustomItemAdding(To, customItem));
            OnCcCustomItemAddingCommand = new RelayCommand<CustomItemAddedEventArgs>((customItem) => OnCustomItemAdding(Cc, customItem));
            OnBccCustomItemAddingCommand = new RelayCommand<CustomItemAddedEventArgs>((customItem) => OnCustomItemAdding(Bcc, customItem));

            SaveCommand = new RelayCommand(OnSaveExecuted);
            RemoveAttachmentCommand = new RelayCommand<MailAttachmentViewModel>((attachment) => OnRemoveAttachment(attachment));
            AttachCommand = new RelayCommand(() => OnAttach());
            FileListDroppedCommand = new DelegateCommand<string[]>(executeMethod: OnFileListDropped);
            ImagePastedCommand = new RelayCommand(OnImagePasted);
            MailMessagesDroppedCommand = new DelegateCommand<IEnumerable<MailMessagesInfo>>(executeMethod: OnMailMessagesDroppedCommandExecuted);
            ToggleCcVisibleCommand = new RelayCommand(() => CcVisible = !CcVisible);
            ToggleBccVisibleCommand = new RelayCommand(() => BccVisible = !BccVisible);
            this.CanRemoveAttachments = true;
            this.Subject = string.Empty;
            ConfirmationSendInteraction = new ConfirmationDialogInteraction();
            ConfirmationSaveInteraction = new ConfirmationDialogInteraction();

            // WeakEventManager holds only a weak reference to this instance, so the window's view
            // model can be collected without unsubscribing explicitly.
            WeakEventManager<IUserManager, SubscriptionTypeChangedEventArgs>.AddHandler(userManager, nameof(userManager.SubscriptionTypeChanged), OnSubscriptionTypeChanged);
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(application.AccountRemoved), OnAccountRemoved);
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(application.AccountAdded), OnAccountAdded);
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(application.DefaultAccountChanged), OnDefaultAccountChanged);
        }

        /// <summary>
        /// Turns each dropped message into an RFC 822 attachment of the current draft
        /// (Context.MessageId). Entries whose account id matches no known account, or has no mail
        /// account, are skipped. All copies run concurrently; a failure shows one notification that
        /// includes the exception text. Send is disabled for the whole batch and re-enabled in
        /// finally.
        /// </summary>
        private async void OnMailMessagesDroppedCommandExecuted(IEnumerable<MailMessagesInfo> data)
        {
            addingAttachments = true;
            SendCommand.RaiseCanExecuteChanged();
            try
            {
                List<Task> setTasks = new List<Task>();
                foreach (MailMessagesInfo messageData in data)
                {
                    Account account = application.Accounts.Where(a => a.Id == messageData.AccountId).FirstOrDefault();
                    if (account == null) continue;
                    IMailAccount mailAccount = application.GetMailAccount(account);
                    if (mailAccount != null)
                    {
                        setTasks.Add(RunSaveRfc822AttachmentTask(mailAccount, messageData.MessageId, this.Context.MessageId));
                    }
                }

                // If any task faults, awaiting WhenAll rethrows the first exception after all
                // tasks finish, which the catch below shows.
                await Task.WhenAll(setTasks);
            }
            catch (Exception e)
            {
                var n = new Notification() { Title = localization.Localize("OSM_AttachFileErrorCaption"), Content = localization.Localize("OSM_AttachFileErrorMessage") + e.Message };
                NotificationDialogInteraction.ShowDialog(n);
            }
            finally
            {
                addingAttachments = false;
                SendCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Creates the part record on the calling thread, then fetches the source MIME stream and
        /// copies it into the part on a pool thread. After the await the attachment view model is
        /// added, and the stream is disposed last.
        /// </summary>
        private async Task RunSaveRfc822AttachmentTask(IMailAccount mailAccount, int sourceMessageId, int destinationMessageId)
        {
            Stream messageStream = null;

            try
            {
                var part = application.MailComposition.CreateRfc822MessagePart(mailAccount, sourceMessageId, destinationMessageId);
                await Task.Run(() =>
                {
                    messageStream = mailAccount.MailMessages.GetMimeMessageStream(sourceMessageId);
                    application.MailComposition.SaveAttachmentContent(part, messageStream);
                });

                // AddAttachmentViewModel reads messageStream.Length for the size, so it must run
                // before the finally disposes the stream.
                this.AddAttachmentViewModel(part, messageStream);
            }
            finally
            {
                messageStream?.Dispose();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Besides storing the value, tells the editor the new account Guid (null when cleared) and
        /// marks the account as changed for HasChanges.
        /// </summary>
        public AccountViewModel SelectedAccount
        {
            get => selectedAccount;
            set
            {
                // Assigning the instance already selected does nothing, so
                // hasSelectedAccountChanged is not set again.
                if (value != selectedAccount)
                {
                    selectedAccount = value;
                    hasSelectedAccountChanged = true;
                    MailEditorInteractions?.NotifyAccountChange(selectedAccount?.Account.Guid);
                    RaisePropertyChanged(nameof(SelectedAccount));
                }
            }
        }

        /// <summary>
        /// Any subscription other than Free counts as premium.
        /// </summary>
        public bool IsPremium => userManager.User.SubscriptionType != SubscriptionType.Free;
        public bool IsPremiumWithOneAccount => IsPremium && Accounts.Count == 1;
        /// <summary>
        /// The chooser is enabled only for a non-free user without exactly one account. Premium
        /// with three accounts gives true, premium with one gives false, and Free always gives
        /// false.
        /// </summary>
        public bool IsAccountChooserEnabled => IsPremium && !IsPremiumWithOneAccount;
        public IConfirmationDialogInteraction ConfirmationSendInteraction { get; }
        public IConfirmationDialogInteraction ConfirmationSaveInteraction { get; }

        /// <summary>
        /// Parts of the loaded message that lack the Attachment flag, plus images pasted later.
        /// SaveMessage sends them as NonAttachments. The list is null until LoadMessage's
        /// dispatcher action has run.
        /// </summary>
        public List<MailAttachmentViewModel> NonAttachmentParts { get; private set; }

        public RelayCommand SendCommand { get; set; }
        public RelayCommand AttachCommand { get; set; }
        public RelayCommand<CustomItemAddedEventArgs> OnToCustomItemAddingCommand { get; set; }
        public RelayCommand<CustomItemAddedEventArgs> OnCcCustomItemAddingCommand { get; set; }
        public RelayCommand<CustomItemAddedEventArgs> OnBccCustomItemAddingCommand { get; set; }
        public RelayCommand<MailAttachmentViewModel> RemoveAttachmentCommand { get; set; }
        public RelayCommand ImagePastedCommand { get; set; }
        public RelayCommand ToggleCcVisibleCommand { get; set; }
        public RelayCommand ToggleBccVisibleCommand { get; set; }
        public DelegateCommand<string[]> FileListDroppedCommand { get; set; }
        public RelayCommand SaveCommand { get; set; }
        public RelayCommand<KeyEventArgs> KeyEventCommand { get; private set; }
        public DelegateCommand<IEnumerable<MailMessagesInfo>> MailMessagesDroppedCommand { get; set; }
        public IMailEditorInteractions MailEditorInteractions { get; set; }

        /// <summary>
        /// Both visibility properties notify only on a real change. LoadMessage sets them from
        /// whether the loaded Cc and Bcc lists are empty.
        /// </summary>
        public bool CcVisible
        {
            get
            {
                return ccVisible;
            }
            set
            {
                if (ccVisible != value)
                {
                    ccVisible = value;
                    RaisePropertyChanged(nameof(CcVisible));
                }
            }
        }

        public bool BccVisible
        {
            get
            {
                return bccVisible;
            }
            set
            {
                if (bccVisible != value)
                {
                    bccVisible = value;
                    RaisePropertyChanged(nameof(BccVisible));
                }
            }
        }

        /// <summary>
        /// Every assignment, even of the same instance, reloads the message. A null value raises
        /// the notification but LoadMessage ignores it.
        /// </summary>
        public MailCompositionContext Context
        {
            get { return context; }
            set
            {
                context = value;
                RaisePropertyChanged(nameof(Context));
                this.LoadMessage(context);
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<AccountViewModel> Accounts { get; }

        /// <summary>
        /// Replaced as a whole by LoadMessage. Its MailContext.MessageId and AccountGuid are read
        /// by image paste, account removal and HasChanges.
        /// </summary>
        public OfficeSuite.Mail.MailEditor.MailEditorContext MailEditorContext
        {
            get => mailEditorContext;
            set
            {
                mailEditorContext = value;
                RaisePropertyChanged(nameof(MailEditorContext));
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged, so a
        /// binding is told again each time it is set to true.
        /// </summary>
        public bool PerformClose
        {
            get
            {
                return performClose;
            }
            set
            {
                this.performClose = value;
                RaisePropertyChanged(nameof(PerformClose));
            }
        }

        /// <summary>
        /// Supplies the editor body in SaveMessage; when it is null the message is saved with a
        /// null Body.
        /// </summary>
        public IContentProvider ContentProvider
        {
            get; set;
        }

        /// <summary>
        /// The base class's account is the one of the composition context, that is the account the
        /// source message belongs to, which can differ from SelectedMailAccount.
        /// </summary>
        protected override IMailAccount MailAccount => this.Context.MailAccount;

        #endregion

        #region Methods

        public override void Cleanup()
        {
            base.Cleanup();
        }

        /// <summary>
        /// The closer must be attached before HandleWindowClosing because the save-dialog callback
        /// writes Cancel on these arguments.
        /// </summary>
        public void OnClosing(WindowClosingEventArgs eventArgs)
        {
            this.windowCloser.Attach(eventArgs, this);
            windowCloser.HandleWindowClosing();
        }

        /// <summary>
        /// Splits "display name &lt;address&gt;" input. For "A B &lt;x@y&gt;" it sets name to "A B"
        /// and returns "x@y". Text that does not match, such as "x@y", is returned unchanged with
        /// an empty name. Input with extra angle brackets also fails to match and comes back whole.
        /// </summary>
        protected string ExtractEmailAndName(string text, out string name)
        {
            name = string.Empty;
            // Anchored at both ends: group 1 is any bracket-free prefix and group 2 the
            // bracket-free text between one pair of angle brackets. A successful match always has
            // three groups.
            var emailNameRegex = new Regex(@"^([^<>]*)<([^<>]*)>$");
            var emailNameMatch = emailNameRegex.Match(text);
            if (emailNameMatch.Success && emailNameMatch.Groups.Count == 3)
            {
                name = emailNameMatch.Groups[1].Value.Trim();
                return emailNameMatch.Groups[2].Value.Trim();
            }

            return text;
        }

        /// <summary>
        /// Picks the first listed account that IsAccountEqual to the given mail account and clears
        /// the change flag, because this selection comes from the loaded message and not from the
        /// user.
        /// </summary>
        private void SelectAccount(IMailAccount mailAccount)
        {
            foreach (AccountViewModel account in Accounts)
            {
                if (account.IsAccountEqual(mailAccount))
                {
                    this.SelectedAccount = account;
                    hasSelectedAccountChanged = false;
                    return;
                }
            }
            // When nothing matches, the selection is cleared. The setter marks this as a change if
            // an account had been selected before.
            this.SelectedAccount = null;
        }

        /// <summary>
        /// Only Free users follow a change of the default account; premium users keep their current
        /// choice.
        /// </summary>
        private void OnDefaultAccountChanged(object sender, AccountEventArgs accountEventArgs)
        {
            if (userManager.User.SubscriptionType == SubscriptionType.Free)
                SelectDefaultAccount();
        }

        private void SelectDefaultAccount()
        {
            // Matches by Account reference; if the default account has no view model, the
            // selection becomes null.
            SelectedAccount = Accounts.FirstOrDefault(x => x.Account == application.DefaultAccount);
        }

        private void OnAccountAdded(object sender, AccountEventArgs accountEventArgs)
        {
            // A new account is only appended and the current selection stays.
            Accounts.Add(accountViewModelFactory(accountEventArgs.Account));
        }

        /// <summary>
        /// If the removed account is the one the editor was opened with, the window is force-closed
        /// without a save prompt. Otherwise its view model is dropped, and an empty selection falls
        /// back to the default account, matched by Id.
        /// </summary>
        private void OnAccountRemoved(object sender, AccountEventArgs accountEventArgs)
        {
            if (accountEventArgs.Account.Guid == this.MailEditorContext.MailContext.AccountGuid)
            {
                this.windowCloser?.SetForceClose();
                this.PerformClose = true;
            }
            else
            {
                var accountToRemove = Accounts.FirstOrDefault(x => x.Account == accountEventArgs.Account);
                if (accountToRemove != null)
                    Accounts.Remove(accountToRemove);
                if (SelectedAccount == null && application.DefaultAccount != null)
                {
                    SelectedAccount = Accounts.FirstOrDefault(a => a.Id == application.DefaultAccount.Id);
                }
            }
        }

        /// <summary>
        /// A subscription change moves the selection to the default account when another account is
        /// selected, then refreshes the premium properties bound in the view.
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
        /// Rebuilds the list in application.Accounts order and selects the first entry, or null
        /// when there are no accounts.
        /// </summary>
        private void FillAccounts()
        {
            Accounts.Clear();
            foreach (Account account in application.Accounts)
            {
                AccountViewModel vm = accountViewModelFactory(account);
                Accounts.Add(vm);
            }
            SelectedAccount = Accounts.FirstOrDefault();
        }

        /// <summary>
        /// A clipboard image is written as PNG to a temp file named by a fresh Content-ID. It
        /// becomes an inline part of the current draft, is stored from a pool thread, and is then
        /// added to NonAttachmentParts. The editor inserts a cid reference to it. Missing file or
        /// folder errors are logged as a message and other errors as an exception; the user sees no
        /// dialog.
        /// </summary>
        private async void OnImagePasted()
        {
            try
            {
                if (clipboard.ContainsImage())
                {
                    var source = clipboard.GetImage();
                    // The generated id serves both as the temp file name and as the cid the editor
                    // uses to reference the image.
                    var cid = MimeUtils.GenerateMessageId();
                    var path = $"{settings.UserTempDir}\\{cid}.png";
                    MailMessagePart messagePart = application.MailComposition.CreateInlineMessagePart(MailEditorContext.MailContext.MessageId, cid, "image", "png");
                    try
                    {
                        using (var fileStream = new FileStream(path, FileMode.Create))
                        {
                            BitmapEncoder encoder = new PngBitmapEncoder();
                            encoder.Frames.Add(BitmapFrame.Create(source));
                            encoder.Save(fileStream);
                            // The encoder leaves the position at the end of the written data;
                            // rewinding lets SaveInlineContent read the whole image.
                            fileStream.Position = 0;

                            // The await sits inside the using block, so the stream stays open
                            // until the inline content has been stored.
                            await Task.Run(() =>
                            {
                                application.MailComposition.SaveInlineContent(messagePart, fileStream);
                            });
                        }
                    }
                    finally
                    {
                        // Runs after the using block has closed the stream, so the temp file is
                        // removed even if encoding or storing failed.
                        File.Delete(path);
                    }
                    NonAttachmentParts.Add(this.mailAttachmentViewModelFactory(messagePart, null));
                    MailEditorInteractions.InsertCidImage(cid);
                }
            }
            catch (System.IO.IOException e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
            {
                logger.Log(LogType.Error, "Error while pasting image: " + e.Message);
                return;
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
        }

        /// <summary>
        /// Removes null or empty entries. If any dropped path is a folder, a notification is shown
        /// and folders are excluded before the rest go to AttachFiles. Errors, including those from
        /// checking attributes, are logged only.
        /// </summary>
        private async void OnFileListDropped(string[] files)
        {
            try
            {
                // With a null drop list filePaths stays null and AttachFiles returns without doing
                // anything.
                IEnumerable<string> filePaths = files?.Where(f => !string.IsNullOrEmpty(f)).ToArray();
                if (filePaths != null && filePaths.Any(IsFolder))
                {
                    filePaths = files.Where(x => !IsFolder(x));
                    var n = new Notification() { Title = localization.Localize("OSM_CannotAttachDirectoryErrorTitle"), Content = localization.Localize("OSM_CannotAttachDirectoryErrorMsg") };
                    NotificationDialogInteraction.ShowDialog(n);
                }

                await this.AttachFiles(filePaths);
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
        }

        /// <summary>
        /// File.GetAttributes throws for a path that does not exist, and that exception reaches the
        /// caller's catch.
        /// </summary>
        private bool IsFolder(string path)
        {
            return File.GetAttributes(path).HasFlag(FileAttributes.Directory);
        }

        /// <summary>
        /// Only the view model is removed. The stored message changes at the next save, which
        /// writes the current Attachments list.
        /// </summary>
        private void OnRemoveAttachment(MailAttachmentViewModel attachment)
        {
            this.Attachments.Remove(attachment);
            haveAttachmentsChanged = true;
        }

        /// <summary>
        /// The dialog's file names go straight to AttachFiles, which does nothing when it gets
        /// null.
        /// </summary>
        private async void OnAttach()
        {
            IEnumerable<string> fileNames = intputOutputService.OpenFileDialog(null, localization.Localize("OSM_ComposeMailAttachTitle"));
            await AttachFiles(fileNames);
        }

        /// <summary>
        /// Checks each file in turn: larger than 20 MiB is refused, and so is a file that would
        /// push the total past 150 MiB. A refused file gets a notification and the loop moves on to
        /// the next. For example, with 140 MiB attached a 12 MiB file passes the first check, but
        /// 152 MiB exceeds the total, so it is refused. Accepted files are stored concurrently.
        /// </summary>
        private async Task AttachFiles(IEnumerable<string> fileNames)
        {
            if (fileNames != null)
            {
                addingAttachments = true;
                SendCommand.RaiseCanExecuteChanged();
                try
                {
                    List<Task> setTasks = new List<Task>();
                    foreach (var fileName in fileNames)
                    {
                        FileInfo fileInfo = new FileInfo(fileName);
                        // FileInfo.Length throws for a missing file; the catch below reports that
                        // with the attach-error notification.
                        if (fileInfo.Length > MaxAttachmentSize)
                        {
                            var n = new Notification() { Title = localization.Localize("OSM_AttachTooBigFileCaption"), Content = localization.Localize("OSM_AttachTooBigFileMessage") };
                            NotificationDialogInteraction.ShowDialog(n);
                        }
                        else if (fileInfo.Length + this.GetTotalAttachmentsSize() > MaxTotalAttachmentSize)
                        {
                            var n = new Notification() { Title = localization.Localize("OSM_AttachTooBigTotalSizeCaption"), Content = localization.Localize("OSM_AttachTooBigTotalSizeMessage") };
                            NotificationDialogInteraction.ShowDialog(n);
                        }
                        else
                        {
                            setTasks.Add(RunSaveAttachmentTask(fileInfo));
                        }
                    }
                    await Task.WhenAll(setTasks);
                }
                catch (Exception ex)
                {
                    var n = new Notification() { Title = localization.Localize("OSM_AttachFileErrorCaption"), Content = localization.Localize("OSM_AttachFileErrorMessage") + ex.Message };
                    NotificationDialogInteraction.ShowDialog(n);
                }
                finally
                {
                    addingAttachments = false;
                    SendCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Same pattern as the RFC 822 case, but the local file is opened on the pool thread and
        /// its full path is kept on the view model.
        /// </summary>
        private async Task RunSaveAttachmentTask(FileInfo fileInfo)
        {
            Stream fileStream = null;
            try
            {
                var part = application.MailComposition.CreateAttachmentMessagePart(fileInfo, Context.MessageId);
                await Task.Run(() =>
                {
                    fileStream = File.OpenRead(fileInfo.FullName);
                    application.MailComposition.SaveAttachmentContent(part, fileStream);
                });

                this.AddAttachmentViewModel(part, fileStream, fileInfo.FullName);
            }
            finally
            {
                fileStream?.Dispose();
            }
        }

        /// <summary>
        /// Wraps the stored part in a view model. It copies the current CanRemoveAttachments
        /// setting, records the byte size and local path, and marks attachments as changed.
        /// </summary>
        private void AddAttachmentViewModel(MailMessagePart part, Stream contentStream, string localFilePath = null)
        {
            var attachmentModel = this.mailAttachmentViewModelFactory(part, null);
            attachmentModel.CanRemove = this.CanRemoveAttachments;
            attachmentModel.LocalFilePath = localFilePath;
            // Size is the stream length in bytes, or 0 without a stream; it feeds the total-size
            // check in AttachFiles.
            attachmentModel.Size = (int)(contentStream?.Length ?? 0);
            this.Attachments.Add(attachmentModel);
            haveAttachmentsChanged = true;
        }

        /// <summary>
        /// Sums in a long the Size of every attachment view model currently listed.
        /// </summary>
        private long GetTotalAttachmentsSize()
        {
            long totalSize = 0;
            foreach (MailAttachmentViewModel attachmentModel in Attachments)
            {
                totalSize += attachmentModel.Size;
            }
            return totalSize;
        }

        /// <summary>
        /// Handles free text typed into a recipient box. Invalid addresses are still added, flagged
        /// through the valid flag, so ShouldSend can warn about them. An empty address is dropped:
        /// "&lt;&gt;" matches the pattern with an empty address, and whitespace-only text trims to
        /// an empty string.
        /// </summary>
        private void OnCustomItemAdding(ICollection<MailMessageAddressViewModel> addressCollection, CustomItemAddedEventArgs customItem)
        {
            if (!string.IsNullOrEmpty(customItem.SearchText))
            {
                string name;
                var email = ExtractEmailAndName(customItem.SearchText.Trim(), out name);
                var isEmailValid = composeValidator.IsValidEmailAddress(email);
                if (!string.IsNullOrEmpty(email))
                {
                    addressCollection.Add(new MailMessageAddressViewModel(name, email, isEmailValid));
                }
            }
        }

        /// <summary>
        /// Queues Send on the dispatcher. Nothing awaits the queued work, so exceptions are logged
        /// here rather than lost.
        /// </summary>
        private void OnSendExecuted()
        {
            dispatcher.InvokeAsync(
                action: async () =>
                {
                    try
                    {
                        await Send();
                    }
                    catch (Exception ex)
                    {
                        logger.LogException(ex);
                    }
                }
            );
        }

        /// <summary>
        /// Runs the base validation rules first and does nothing while errors remain. ShouldSend
        /// may stop the send. SendMessage saves and queues the message, the window closes only if
        /// it was queued and the user did not decline, and then the outbox is sent and the Sent
        /// folder synced. A timeout shows a notification, and the executing flag is cleared in
        /// every case.
        /// </summary>
        private async Task Send()
        {
            base.ApplyValidationRules();
            if (!HasErrors)
            {
                try
                {
                    sendCommandExecuting = true;

                    bool shouldClose = true;
                    if (this.ShouldSend(out shouldClose))
                    {
                        bool messageSent = false;
                        try
                        {
                            messageSent = SendMessage();
                        }
                        finally
                        {
                            // Both conditions are needed. SetForceClose comes first, so the closer
                            // does not offer to save a message that was just queued.
                            if (shouldClose && messageSent)
                            {
                                this.windowCloser?.SetForceClose();
                                PerformClose = true;
                            }
                        }

                        // Sends whatever is in the selected account's outbox, including the
                        // message just moved there.
                        await this.SelectedMailAccount.SendOutboxMessages();

                        Folder sentFolder = SelectedMailAccount.Folders.GetSentFolder();
                        if (sentFolder != null)
                        {
                            // Starts the Sent folder sync without awaiting it; BeginSyncFolder
                            // ignores ids that are not positive.
                            BeginSyncFolder(sentFolder.Id);
                        }
                    }
                }
                catch (TimeoutException)
                {
                    var n = new Notification() { Title = localization.Localize("OSM_ComposeMailSendErrorTitle"), Content = localization.Localize("OSM_ComposeMailSendErrorMessage") };
                    NotificationDialogInteraction.ShowDialog(n);
                }
                finally
                {
                    sendCommandExecuting = false;
                }
            }
        }

        /// <summary>
        /// Three gates in order. An empty subject asks for confirmation. No valid recipient at all
        /// shows a notification and refuses. Some invalid recipients ask for confirmation, and
        /// those are later left out by SaveMessage. shouldClose follows the confirmation answer and
        /// is false after a refusal.
        /// </summary>
        private bool ShouldSend(out bool shouldClose)
        {
            shouldClose = true;
            if (string.IsNullOrWhiteSpace(Subject))
            {
                var dialog = new DialogConfirmation()
                {
                    Title = localization.Localize("OSM_DialogCaption"),
                    Content = localization.Localize("OSM_InvalidSubjectMessage")
                };
                // Starts at No, so if the callback never assigns a result the send is treated as
                // declined.
                MessageBoxResult subjectConfirmed = MessageBoxResult.No;
                ConfirmationSendInteraction.ShowDialog(dialog, c => subjectConfirmed = c.ConfirmResult);

                shouldClose = subjectConfirmed == MessageBoxResult.Yes;
                if (subjectConfirmed != MessageBoxResult.Yes)
                    return false;
            }

            // Enumerable.All is true for an empty list. With two invalid To entries and empty Cc
            // and Bcc, every All is true and sending is refused.
            if (!(To.Any() || Cc.Any() || Bcc.Any())
                || (To.All(addr => !addr.IsValid)
                    && Cc.All(addr => !addr.IsValid)
                    && Bcc.All(addr => !addr.IsValid)))
            {
                var n = new Notification()
                {
                    Title = localization.Localize("OSM_DialogCaption"),
                    Content = localization.Localize("OSM_AllRecipientsAreInvalidMessage")
                };
                NotificationDialogInteraction.ShowDialog(n);
                shouldClose = false;
                return false;
            }

            // With To holding one valid and one invalid address, the previous gate passes but this
            // one asks whether to send to the valid ones only.
            if (To.Any(addr => !addr.IsValid) || Cc.Any(addr => !addr.IsValid) || Bcc.Any(addr => !addr.IsValid))
            {
                var dialog = new DialogConfirmation()
                {
                    Title = localization.Localize("OSM_DialogCaption"),
                    Content = localization.Localize("OSM_InvalidRecipientsMessage")
                };
                MessageBoxResult mailConfirmed = MessageBoxResult.No;
                ConfirmationSendInteraction.ShowDialog(dialog, c => mailConfirmed = c.ConfirmResult);

                shouldClose = mailConfirmed == MessageBoxResult.Yes;
                if (mailConfirmed != MessageBoxResult.Yes)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the default signature unless the application mode is premium or trial. In that case
        /// it returns the selected account's signature, or an empty string when the account has
        /// signatures turned off.
        /// </summary>
        private string GetSignature()
        {
            string signature = MailAccountSettingsDefinitions.Signature.DefaultValue;
            if (MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial)
            {
                IMailAccountSettings settings = SelectedMailAccount.Settings;
                if (settings.UseSignature)
                {
                    signature = settings.Signature;
                }
                else
                {
                    signature = string.Empty;
                }
            }
            return signature;
        }

        /// <summary>
        /// Runs from the Context setter. It takes the outgoing account, selects it without marking
        /// a change, and builds the MailContext and editor context. It then fetches the composition
        /// data on the current thread and fills the fields on the dispatcher.
        /// </summary>
        private async void LoadMessage(MailCompositionContext context)
        {
            if(context != null)
            {
                SourceAccount = context.OutgoingAccount;
                SelectAccount(application.GetMailAccount(SourceAccount));
                // A reply with SourceMessageId 42 and MessageId 77 loads from 42; a message
                // without a source loads from its own id, 77.
                var sourceMessageId = context.SourceMessageId ?? context.MessageId;
                var mailContext = new MailContext
                {
                    CanEditContent = true,
                    MailComposeType = context.MailComposeType,
                    MessageId = context.MessageId,
                    IsPremium = MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial,
                    AccountGuid = SourceAccount.Guid,
                    IsRightToLeft = RightToLeftSupport.FlowDirection == FlowDirection.RightToLeft
                };

                var editorContext = new MailEditorContext
                {
                    MailContext = mailContext,
                    MailMessageLoader = mailCompositionMessageLoaderFactory.Create(context.SourceMessageId, context.MailAccount?.Account)
                };

                this.MailEditorContext = editorContext;

                // Reads through this.MailAccount, the context's account, not the selected sending
                // account.
                MailCompositionData compositionData = application.MailComposition.GetMailCompositionData(this.MailEditorContext.MailContext.MessageId, sourceMessageId, this.MailEditorContext.MailContext.MailComposeType, this.MailAccount);

                await dispatcher.InvokeAsync(
                action: () =>
                {
                    Subject = compositionData.Subject;

                    // Each address list that comes back null is treated as empty.
                    foreach (MailMessageSummaryAddress sourceAddress in compositionData?.From ?? Enumerable.Empty<MailMessageSummaryAddress>())
                    {
                        this.From.Add(CreateMailMessageAddressViewModel(sourceAddress));
                    }

                    foreach (MailMessageSummaryAddress sourceAddress in compositionData?.Sender ?? Enumerable.Empty<MailMessageSummaryAddress>())
                    {
                        this.Sender.Add(CreateMailMessageAddressViewModel(sourceAddress));
                    }

                    foreach (MailMessageSummaryAddress sourceAddress in compositionData?.To ?? Enumerable.Empty<MailMessageSummaryAddress>())
                    {
                        this.To.Add(CreateMailMessageAddressViewModel(sourceAddress));
                    }

                    foreach (MailMessageSummaryAddress sourceAddress in compositionData?.Cc ?? Enumerable.Empty<MailMessageSummaryAddress>())
                    {
                        this.Cc.Add(CreateMailMessageAddressViewModel(sourceAddress));
                    }

                    foreach (MailMessageSummaryAddress sourceAddress in compositionData?.Bcc ?? Enumerable.Empty<MailMessageSummaryAddress>())
                    {
                        this.Bcc.Add(CreateMailMessageAddressViewModel(sourceAddress));
                    }

                    // Passes the default token, so filling attachments cannot be cancelled from
                    // here.
                    this.FillAttachments(compositionData.MailAccount, compositionData.Attachments.ToList(), default(CancellationToken));

                    // Parts lacking the Attachment flag are wrapped with the source account, so
                    // SaveMessage can send them back as NonAttachments.
                    this.NonAttachmentParts = compositionData.MessageParts
                                                             .Where(a => !a.Types.HasFlag(MailMessagePartTypes.Attachment))
                                                             .Select(а => mailAttachmentViewModelFactory(а, compositionData.MailAccount))
                                                             .ToList();

                    // When opened from a draft, that draft is remembered so the first Save or Send
                    // in the same account marks it deleted once a new copy is stored.
                    if (compositionData.IsSourceDraft)
                    {
                        this.lastSavedMessageMetadata = new LastSavedMessageMetadata
                        {
                            MessageId = sourceMessageId,
                            MailAccount = this.MailAccount
                        };
                    }

                    // The Cc and Bcc rows open only when the loaded message already has entries
                    // there.
                    this.CcVisible = Cc.Count > 0;
                    this.BccVisible = Bcc.Count > 0;
                }
                );
            }
        }

        /// <summary>
        /// Validity is computed once here and kept on the view model; ShouldSend and SaveMessage
        /// read that flag instead of validating again.
        /// </summary>
        private MailMessageAddressViewModel CreateMailMessageAddressViewModel(MailMessageSummaryAddress mailAddress)
        {
            var isEmailValid = composeValidator.IsValidEmailAddress(mailAddress.Address);
            return new MailMessageAddressViewModel(mailAddress.Name, mailAddress.Address, isEmailValid);
        }

        // reads content from editor and saves message (with attachments)
        // use only if sending mail
        private bool SendMessage()
        {
            bool messageSent = false;
            // Captured before SaveMessage, which overwrites lastSavedMessageMetadata with the new
            // id.
            var previousMessageMetadata = lastSavedMessageMetadata;
            var messageId = this.SaveMessage();

            // SaveMessage returns 0 when some part lacks content. Nothing is then moved, and the
            // method returns false.
            if (messageId > 0)
            {
                this.SelectedMailAccount.MailMessages.MoveToOutbox(messageId);
                messageSent = true;

                // The earlier draft is retired only in the same account (compared by reference);
                // after switching accounts it is left as it is.
                if (previousMessageMetadata != null
                    && previousMessageMetadata.MessageId > 0
                    && this.SelectedMailAccount == previousMessageMetadata.MailAccount)
                {
                    int folderId = this.SelectedMailAccount.MailMessages.MarkDraftAsDeleted(previousMessageMetadata.MessageId);
                    this.BeginSyncFolder(folderId);
                }

                // Only replies, reply-alls and forwards that have a source message get the
                // answered flag.
                if ((this.MailEditorContext.MailContext.MailComposeType == MailComposeType.Reply
                    || this.MailEditorContext.MailContext.MailComposeType == MailComposeType.ReplyAll
                    || this.MailEditorContext.MailContext.MailComposeType == MailComposeType.Forward)
                    && this.Context.SourceMessageId.HasValue
                   )
                {
                    // For replies and forwards the answered flag is set on the context's source
                    // message id, in the source message's own account.
                    int folderId = this.MailAccount.MailMessages.SetAnsweredFlag(this.Context.SourceMessageId.Value);
                    // The sync runs in the source message's account, passed explicitly, because
                    // BeginSyncFolder would otherwise use the selected account.
                    this.BeginSyncFolder(folderId, this.MailAccount);
                }
            }

            return messageSent;
        }

        // reads content from editor and saves message (with attachments)
        private int SaveMessage()
        {
            // Returns 0 and shows an error when any stored part (Id above 0) lacks content.
            // Otherwise it writes the message with From and Sender taken from the selected
            // account, only valid recipients and the current UTC time. It then resets the change
            // flags and remembers the new id.
            int messageId = 0;
            string content = this.ContentProvider?.GetContent();
            var mailCompositionService = this.application.MailComposition;

            // Union removes duplicate view models, then each stored part is given to the service
            // as an id and account pair.
            if (mailCompositionService.AllPartsHaveContent(
                this.Attachments.Union(this.NonAttachmentParts).Where(p => p.Id > 0).Select(p => new KeyValuePair<int, IMailAccount>(p.Id, p.MailAccount))))
            {
                // The returned id, not Context.MessageId, is the one later moved to the outbox or
                // drafts.
                messageId = mailCompositionService.SaveMessage(
                    messageId: this.Context.MessageId,
                    mailAccount: this.SelectedMailAccount,
                    messageUpdateData: new MessageUpdateData
                    {
                        Subject = this.Subject,
                        Body = content,
                        From = new List<MailMessageSummaryAddress> { new MailMessageSummaryAddress { Name = this.SelectedMailAccount.DisplayName, Address = this.SelectedMailAccount.MailAddress, Type = MailMessageSummaryAddressTypes.From } },
                        Sender = new List<MailMessageSummaryAddress> { new MailMessageSummaryAddress { Name = this.SelectedMailAccount.DisplayName, Address = this.SelectedMailAccount.MailAddress, Type = MailMessageSummaryAddressTypes.Sender } },
                        To = To.Where(addr => addr.IsValid).Select(addr => new MailMessageSummaryAddress { Name = addr.Name, Address = addr.Address, Type = MailMessageSummaryAddressTypes.To }),
                        Cc = Cc.Where(addr => addr.IsValid).Select(addr => new MailMessageSummaryAddress { Name = addr.Name, Address = addr.Address, Type = MailMessageSummaryAddressTypes.Cc }),
                        Bcc = Bcc.Where(addr => addr.IsValid).Select(addr => new MailMessageSummaryAddress { Name = addr.Name, Address = addr.Address, Type = MailMessageSummaryAddressTypes.Bcc }),
                        UtcDate = DateTime.Now.ToUniversalTime(),
                        Attachments = this.Attachments.Select(vm => new UpdateAttachmentData { MessagePart = vm.MessagePart, MailAccount = vm.MailAccount }),
                        NonAttachments = this.NonAttachmentParts.Select(vm => new UpdateAttachmentData { MessagePart = vm.MessagePart, MailAccount = vm.MailAccount })
                    }
                );

                // Change tracking restarts only after a successful save; the failure branch leaves
                // the flags as they were.
                this.haveAttachmentsChanged = false;
                this.hasSelectedAccountChanged = false;
                this.lastSaveDate = DateTime.Now;
                this.lastSavedMessageMetadata = new LastSavedMessageMetadata
                {
                    MessageId = messageId,
                    MailAccount = this.SelectedMailAccount
                };
            }
            else
            {
                var dialog = new Notification()
                {
                    Title = this.localization.Localize("OSM_ComposeMailMessageNotFullyDownloadedErrorTitle"),
                    Content = this.localization.Localize("OSM_ComposeMailMessageNotFullyDownloadedErrorMessage")
                };
                ErrorDialogInteraction.ShowDialog(dialog);
            }

            return messageId;
        }

        /// <summary>
        /// Saving is skipped when HasChanges finds nothing new; any error is logged.
        /// </summary>
        private void OnSaveExecuted()
        {
            try
            {
                if (HasChanges())
                    Save();
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// Saves a draft. A MailCompositionException is logged and shown and makes the result
        /// false; other exceptions propagate to the caller. On success the new copy moves to
        /// Drafts, the previous draft in the same account is marked deleted, and both folders are
        /// synced.
        /// </summary>
        private bool Save()
        {
            bool success = false;
            int messageId = 0;

            var previousMessageMetadata = lastSavedMessageMetadata;
            try
            {
                messageId = SaveMessage();
                success = messageId > 0;
            }
            catch (MailCompositionException ex)
            {
                this.logger.LogException(ex);
                Notification error = new Notification
                {
                    Title = this.localization.Localize("OSM_ComposeMailSaveErrorTitle"),
                    Content = this.localization.Localize("OSM_ComposeMailSaveErrorMessage"),
                };
                this.ErrorDialogInteraction.ShowDialog(error);
            }

            if (success)
            {
                if (messageId > 0)
                {
                    int folderId = this.SelectedMailAccount.MailMessages.MoveToDrafts(messageId);
                    this.BeginSyncFolder(folderId);
                }

                if (previousMessageMetadata != null
                    && previousMessageMetadata.MessageId > 0
                    && this.SelectedMailAccount == previousMessageMetadata.MailAccount)
                {
                    int folderId = previousMessageMetadata.MailAccount.MailMessages.MarkDraftAsDeleted(previousMessageMetadata.MessageId);
                    this.BeginSyncFolder(folderId);
                }

                // Cleared so later HasChanges calls compare real content instead of reporting
                // changes unconditionally.
                this.Context.ShouldAskToSaveWithoutChanges = false;
            }

            return success;
        }

        /// <summary>
        /// Resolved again on each access from SelectedAccount, which must not be null when it is
        /// read.
        /// </summary>
        private IMailAccount SelectedMailAccount => this.application.GetMailAccount(SelectedAccount.Account);

        /// <summary>
        /// Starts folder commands without awaiting them and ignores ids of 0 or below. The selected
        /// account is used unless another account is passed.
        /// </summary>
        private void BeginSyncFolder(int folderId, IMailAccount mailAccount = null)
        {
            if (folderId > 0)
            {

                (mailAccount ?? this.SelectedMailAccount).Commands.ExecuteFolderCommandsAsync(folderId).Forget(this.logger);
            }
        }

        /// <summary>
        /// Reports true at once when the context asks to save without changes. Otherwise it
        /// compares the temp copy's subject and address lists, and the editor's last change time
        /// with the last save. It also checks the attachment and account flags. An editor change
        /// with no save yet counts as a change. Any error is logged and gives false.
        /// </summary>
        private bool HasChanges()
        {
            if (this.Context.ShouldAskToSaveWithoutChanges) return true;

            bool hasChanges = false;
            try
            {
                // The temp store keeps the editor's message under its MessageId; that copy is the
                // baseline for every comparison below.
                MailMessageSummary originalMessage = this.application.Temp.GetWithAddressesAndParts(this.MailEditorContext.MailContext.MessageId);
                var editorChangesTime = MailEditorInteractions?.GetLastChangeDate();

                if (Subject != originalMessage.Subject
                    || HaveAddressesChanged(To.Select(addr => new MailMessageSummaryAddress { Name = addr.Name, Address = addr.Address }), originalMessage.To)
                    || HaveAddressesChanged(Cc.Select(addr => new MailMessageSummaryAddress { Name = addr.Name, Address = addr.Address }), originalMessage.Cc)
                    || HaveAddressesChanged(Bcc.Select(addr => new MailMessageSummaryAddress { Name = addr.Name, Address = addr.Address }), originalMessage.Bcc)
                    || (editorChangesTime.HasValue && (!lastSaveDate.HasValue || editorChangesTime.Value > lastSaveDate.Value))
                    || haveAttachmentsChanged
                    || hasSelectedAccountChanged
                    )
                {
                    hasChanges = true;
                }
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }

            return hasChanges;
        }

        /// <summary>
        /// Compares addresses and names in order, so reordering alone counts as a change: [a, b]
        /// against [b, a] gives true.
        /// </summary>
        private bool HaveAddressesChanged(IEnumerable<MailMessageSummaryAddress> current, IEnumerable<MailMessageSummaryAddress> original)
        {
            bool hasChanged = false;
            if (!current.Select(a => a.Address).SequenceEqual(original.Select(a => a.Address))
                || !current.Select(a => a.Name).SequenceEqual(original.Select(a => a.Name)))
            {
                hasChanged = true;
            }
            return hasChanged;
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Identifies a stored draft by message id plus the account that owns it.
        /// </summary>
        private class LastSavedMessageMetadata
        {
            public int MessageId { get; set; }
            public IMailAccount MailAccount { get; set; }
        }

        /// <summary>
        /// Handles closing for one compose window. Attach binds the current closing arguments and
        /// view model, HandleWindowClosing decides whether to prompt, and the dialog callback sets
        /// Cancel.
        /// </summary>
        private class ComposeWindowCloser
        {
            private readonly ILocalization localization;
            private readonly ILogger logger;
            private readonly IMailAccount mailAccount;

            private WindowClosingEventArgs args;
            /// <summary>
            /// Once set it is never cleared, so every later close skips the prompt and the
            /// callback.
            /// </summary>
            private bool forceClose;
            private ComposeEmailViewModel model;

            public ComposeWindowCloser(ILogger logger, ILocalization localization, IMailAccount mailAccount)
            {
                this.logger = logger;
                this.localization = localization;
                this.mailAccount = mailAccount;
            }

            public void Attach(WindowClosingEventArgs args, ComposeEmailViewModel model)
            {
                this.args = args;
                this.model = model;
            }

            /// <summary>
            /// Does nothing when forced. It also leaves the close alone when HasChanges throws, a
            /// send is running or nothing changed. Otherwise it shows the save dialog.
            /// </summary>
            public void HandleWindowClosing()
            {
                if (!forceClose)
                {
                    bool exception = default(bool);
                    bool hasChanges = false;
                    try
                    {
                        hasChanges = model.HasChanges();
                    }
                    catch (Exception e)
                    {
                        logger.LogException(e);
                        exception = true;
                    }

                    if (!exception && !model.sendCommandExecuting && hasChanges)
                    {
                        var dialog = new DialogConfirmation()
                        {
                            Title = localization.Localize("OSM_ComposeMailSaveTitle"),
                            Content = localization.Localize("OSM_ComposeMailSaveMessage")
                        };
                        // The callback gets the same arguments, so its Cancel decision applies to
                        // this closing event.
                        model.ConfirmationSaveInteraction.ShowDialog(dialog, c => OnSaveDialogClosed(c, args));
                    }
                }
            }

            public void SetForceClose()
            {
                forceClose = true;
            }

            /// <summary>
            /// Yes saves and keeps the window open only if the save fails; Cancel or None keeps it
            /// open; No lets it close. A force close that happened meanwhile overrides the answer.
            /// </summary>
            private void OnSaveDialogClosed(DialogConfirmation dialogConfirmation, WindowClosingEventArgs args)
            {
                if (!forceClose)
                {
                    var saveChanges = dialogConfirmation.ConfirmResult;
                    if (saveChanges == MessageBoxResult.Yes)
                    {
                        if (!model.Save())
                            args.Cancel = true;
                    }
                    else if (saveChanges == MessageBoxResult.Cancel || saveChanges == MessageBoxResult.None)
                    {
                        args.Cancel = true;
                    }
                    else if (saveChanges == MessageBoxResult.No)
                    {
                        args.Cancel = false;
                    }

                    // After Yes or No, if closing goes ahead, the temp copy is deleted. A failed
                    // save after Yes sets Cancel to true, so the copy is kept.
                    if (saveChanges == MessageBoxResult.Yes || saveChanges == MessageBoxResult.No)
                        if (!args.Cancel)
                            model.application.Temp.DeleteMessage(model.Context.MessageId);
                }
            }

        }

        #endregion
    }
}
