/*
 * Backs the window that shows one mail message. The constructor copies the message's state from a
 * summary view model and sets up the commands a user can run on it. Reply, forward, junk, delete,
 * archive and save first check that the message still exists and is fully downloaded locally. Move
 * and delete actions change the account's local store, set PerformClose so the view closes, and
 * then push the change to the server with exceptions suppressed. Read and flag state is held as
 * original flags plus modified bits and combined by MailMessageSummaryFlagsHelper. Account events
 * arrive through weak handlers and refresh flags and folder, or disable every command once the
 * message's account is being removed.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using MiraLor.Localization;
using GalreRex.Controls.Wpf.Dialogs;
using GalreRex.Framework;
using GalreRex.Framework.Wpf.Prism;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using GalreRex.Framework.Wpf.Prism.Mvvm.Messaging;
using GalreRex.Mail.Common;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Common.Interfaces;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Enums;
using GalreRex.Mail.Core.Messages;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.Messages;
using GalreRex.Mail.Wpf.Utils;
using GalreRex.Mail.Wpf.Views;
using GalreRex.Organizer.Configuration;
using GalreRex.Organizer.Storage.Entities;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using MessageBoxResult = GalreRex.Framework.Wpf.Prism.MessageBoxResult;

namespace GalreRex.Mail.Wpf.ViewModels
{
  using GalreRex.Storage.Data;

  /// <summary>
  /// Implements IMailMessageSummaryLight so the instance can pass itself to MailAccount.ModifyFlags
  /// and to MailMessageSummaryFlagsHelper as a one-element batch.
  /// </summary>
  public class MailMessageViewModel : BindableBase, IMailMessageSummaryLight, IDbEntity
  {
    private readonly GalreRex.Framework.ILogger logger;
    private readonly IGlobalSettings settings;
    private readonly IInputOutputService inputOutputService;
    private readonly ILocalization localization;
    private readonly FileUtils fileUtils;
    private readonly IApplication application;
    private readonly IExceptionHelper exceptionHelper;
    private readonly IUserSettings userSettings;
    private readonly IDispatcher uiDispatcher;

    private bool performClose;
    private bool accountRemoved;
    /// <summary>
    /// Backing fields for the two flag sources that CombinedFlags merges. They are changed only
    /// through their properties, so Unread and IsFlagged notifications go out with each change.
    /// </summary>
    private MailMessageFlags originalFlags;
    private int modifiedFlagsBits;
    private bool isImportant;

    /// <summary>
    /// Lifetime in milliseconds of the CancellationTokenSource created for each save. After 5000 ms
    /// the download token is cancelled even if the user never closes the progress dialog.
    /// </summary>
    private readonly int downloadMessageTimeoutMilliseconds = 5000;
    /// <summary>
    /// Initial and maximum count of 1, so only one save runs at a time and a second save waits
    /// until the first releases.
    /// </summary>
    private SemaphoreSlim downloadMessageSemaphore = new SemaphoreSlim(1, 1);


    public int AttachmentsCountCache { get; set; }
    public int FolderId { get; set; }
    public int OldFolderId { get; set; }
    public System.DateTime LocalDeliveryDate { get; }
    public string SenderCache { get; set; }
    public string Subject { get; set; }
    public string ToCache { get; set; }
    public DateTime UtcDeliveryDate { get; set; }
    public bool HasAttachments { get; set; }
    public int Id { get; set; }
    public IMailAccount MailAccount { get; set; }
    public MailFolderAttributes FolderAttributes { get; set; }
    public FolderFlags FolderFlags { get; set; }
    public MailImportance Importance { get; set; }
    public Account Rfc822Account { get; set; }
    public int? Rfc822MessagePartId { get; set; }
    public Account SourceAccount { get; set; }

    public RelayCommand ReplyCommand { get; set; }
    public RelayCommand ReplyAllCommand { get; set; }
    public RelayCommand ForwardCommand { get; set; }
    public DelegateCommand ToggleReadCommand { get; set; }
    public DelegateCommand ToggleFlagCommand { get; set; }
    public RelayCommand MoveToJunkCommand { get; }
    public RelayCommand MoveToCommand { get; }
    public RelayCommand DeleteCommand { get; }
    public RelayCommand ArchiveCommand { get; }
    public RelayCommand PreviousMessageCommand { get; }
    public RelayCommand NextMessageCommand { get; }
    public DelegateCommand SaveMessageCommand { get; set; }

    public GalreRex.Framework.Wpf.Prism.Dialogs.IConfirmationDialogInteraction ConfirmationPermanentDeleteInteraction { get; }
    public IOpenComposeEmailWindowInteraction OpenComposeEmailWindowInteraction { get; private set; }
    public GalreRex.Framework.Wpf.Prism.Dialogs.INotificationDialogInteraction NotificationDialogInteraction { get; private set; }
    public GalreRex.Framework.Wpf.Prism.Dialogs.INotificationDialogInteraction ErrorDialogInteraction { get; private set; }
    public GalreRex.Framework.Wpf.Prism.Dialogs.IClosableDialogInteraction DownloadMessageDialogInteraction { get; private set; }


    /// <summary>
    /// A reference type so the download dialog's close callback can set IsUserCancelled on the same
    /// object that DownloadMessageAsync returns.
    /// </summary>
    private class DownloadMessageResult
    {
      public bool IsUserCancelled { get; set; }
    }

    /// <summary>
    /// Flag state is copied as OriginalFlags and ModifiedFlagsBits first. Unread and IsFlagged are
    /// then assigned through their setters, which write into those flags via the helper.
    /// Dependencies are stored after the event subscriptions, but no handler reads them until an
    /// event fires.
    /// </summary>
    public MailMessageViewModel(
      GalreRex.Framework.ILogger logger
      , MailMessageSummaryViewModel viewModel
      , IGlobalSettings settings
      , IInputOutputService inputOutputService
      , ILocalization localization
      , FileUtils fileUtils
      , IApplication application
      , IExceptionHelper exceptionHelper
      , IUserSettings userSettings
      , IDispatcher uiDispatcher)
    {
      this.MailAccount = viewModel.MailAccount;
      this.Id = viewModel.Id;
      this.HasAttachments = viewModel.HasAttachments;
      this.AttachmentsCountCache = viewModel.AttachmentsCountCache;
      this.FolderId = viewModel.FolderId;
      this.OldFolderId = viewModel.OldFolderId;
      this.LocalDeliveryDate = viewModel.LocalDeliveryDate;
      this.ModifiedFlagsBits = viewModel.ModifiedFlagsBits;
      this.OriginalFlags = viewModel.OriginalFlags;
      this.SenderCache = viewModel.SenderCache;
      this.Subject = viewModel.Subject;
      this.ToCache = viewModel.ToCache;
      this.UtcDeliveryDate = viewModel.UtcDeliveryDate;
      this.Importance = viewModel.Importance;
      this.Unread = viewModel.Unread;
      this.IsFlagged = viewModel.Flagged;
      // Only High importance counts as important; for example, Normal or Low gives false.
      this.IsImportant = (viewModel.Importance == MailImportance.High);
      this.FolderAttributes = viewModel.FolderAttributes;
      this.FolderFlags = viewModel.FolderFlags;

      this.ReplyCommand = new RelayCommand(OnReplyExecuted, OnReplyCanExecute);
      this.ReplyAllCommand = new RelayCommand(OnReplyAllExecuted, OnReplyCanExecute);
      this.ForwardCommand = new RelayCommand(OnForwardExecuted, OnReplyCanExecute);
      this.ToggleReadCommand = new DelegateCommand(OnToggleReadCommand, OnToggleReadCanExecute) { IsActive = true };
      this.ToggleFlagCommand = new DelegateCommand(OnToggleFlagCommand, OnToggleFlagCanExecute) { IsActive = true };
      this.MoveToJunkCommand = new RelayCommand(OnMoveToJunkExecuted, OnMoveToJunkCanExecute);
      // MoveTo, PreviousMessage and NextMessage have predicates that always return false, so
      // buttons bound to them stay disabled.
      this.MoveToCommand = new RelayCommand(OnMoveToExecuted, () => false);
      this.DeleteCommand = new RelayCommand(OnDeleteExecuted, OnDeleteCanExecute);
      this.ArchiveCommand = new RelayCommand(OnArchiveExecuted, OnArchiveCanExecute);
      this.PreviousMessageCommand = new RelayCommand(OnPreviousMessageExecuted, () => false);
      this.NextMessageCommand = new RelayCommand(OnNextMessageExecuted, () => false);
      this.SaveMessageCommand = new DelegateCommand(OnSaveMessageCommand, OnSaveMessageCanExecute) { IsActive = true };

      // Temp messages have no account, so they subscribe to nothing. The weak event managers keep
      // the account and application from holding this view model alive after its window is gone.
      if (this.MailAccount != null)
      {
        WeakEventManager<IMailAccount, MailMessagesDeleted>.AddHandler(this.MailAccount, nameof(IMailAccount.MailMessagesDeleted), this.MailMessagesDeletedHandler);
        WeakEventManager<IMailAccount, MailMessagesUpdated>.AddHandler(this.MailAccount, nameof(IMailAccount.MailMessagesUpdated), this.MailMessagesUpdatedHandler);
        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, "AccountRemoving", this.AccountRemoving);
      }

      this.logger = logger;
      this.settings = settings;
      this.inputOutputService = inputOutputService;
      this.localization = localization;
      this.fileUtils = fileUtils;
      this.application = application;
      this.exceptionHelper = exceptionHelper;
      this.userSettings = userSettings;
      this.uiDispatcher = uiDispatcher;

      this.NotificationDialogInteraction = new GalreRex.Framework.Wpf.Prism.Dialogs.NotificationDialogInteraction();
      this.ErrorDialogInteraction = new GalreRex.Framework.Wpf.Prism.Dialogs.NotificationDialogInteraction();
      this.ConfirmationPermanentDeleteInteraction = new GalreRex.Framework.Wpf.Prism.ConfirmationDialogInteraction();
      this.OpenComposeEmailWindowInteraction = new OpenComposeEmailWindowInteraction();
      this.DownloadMessageDialogInteraction = new GalreRex.Framework.Wpf.Prism.Dialogs.ClosableDialogInteraction();
    }

    /// <summary>
    /// Specifies if the window should be closed.
    /// View can bind to the property
    /// </summary>
    public bool PerformClose
    {
      get { return performClose; }
      set
      {
        performClose = value;
        this.RaisePropertyChanged(nameof(this.PerformClose));
      }
    }

    /// <summary>
    /// Every command predicate except the three constant-false ones reads this flag, so the setter
    /// re-queries all of them at once.
    /// </summary>
    private bool AccountRemoved
    {
      get { return accountRemoved; }
      set
      {
        accountRemoved = value;
        this.RaiseCanExecuteChangedForAllCommands();
      }
    }

    /// <summary>
    /// Any new command must be added here, or it will not re-evaluate its predicate after account
    /// removal or a folder change.
    /// </summary>
    private void RaiseCanExecuteChangedForAllCommands()
    {
      this.ReplyCommand.RaiseCanExecuteChanged();
      this.ReplyAllCommand.RaiseCanExecuteChanged();
      this.ForwardCommand.RaiseCanExecuteChanged();
      this.ToggleReadCommand.RaiseCanExecuteChanged();
      this.ToggleFlagCommand.RaiseCanExecuteChanged();
      this.MoveToJunkCommand.RaiseCanExecuteChanged();
      this.MoveToCommand.RaiseCanExecuteChanged();
      this.DeleteCommand.RaiseCanExecuteChanged();
      this.ArchiveCommand.RaiseCanExecuteChanged();
      this.PreviousMessageCommand.RaiseCanExecuteChanged();
      this.NextMessageCommand.RaiseCanExecuteChanged();
      this.SaveMessageCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Flag changes go through MailAccount, so they are disabled for temp messages as well as for
    /// removed accounts.
    /// </summary>
    private bool OnToggleFlagCanExecute()
    {
      return (!AccountRemoved && !IsTemp);
    }

    /// <summary>
    /// The local property changes before the account call, so the view updates immediately. An
    /// async void handler cannot surface exceptions to the command, so they are caught and logged
    /// here.
    /// </summary>
    private async void OnToggleFlagCommand()
    {
      try
      {
        // Passing false means a missing or partly downloaded message makes the toggle do nothing,
        // without a dialog.
        if (CheckMessageExistsAndFullyDownloaded(false))
        {
          if (this.IsFlagged)
          {
            this.IsFlagged = false;
            await this.MailAccount.ModifyFlags(new IMailMessageSummaryLight[] { this }, MailMessageFlags.Flagged, FlagOperation.Clear);
          }
          else
          {
            this.IsFlagged = true;
            await this.MailAccount.ModifyFlags(new IMailMessageSummaryLight[] { this }, MailMessageFlags.Flagged, FlagOperation.Set);
          }
        }
      }
      catch (Exception exc)
      {
        logger.LogException(exc);
      }
    }

    private bool OnToggleReadCanExecute()
    {
      return !AccountRemoved && !IsTemp;
    }

    private async void OnToggleReadCommand()
    {
      try
      {
        if (CheckMessageExistsAndFullyDownloaded(false))
        {
          // Unread is the inverse of Seen. Marking a message unread therefore clears Seen on the
          // server, and marking it read sets Seen.
          if (this.Unread == false)
          {
            this.Unread = true;
            await this.MailAccount.ModifyFlags(new IMailMessageSummaryLight[] { this }, MailMessageFlags.Seen, FlagOperation.Clear);
          }
          else
          {
            this.Unread = false;
            await this.MailAccount.ModifyFlags(new IMailMessageSummaryLight[] { this }, MailMessageFlags.Seen, FlagOperation.Set);
          }
        }
      }
      catch (Exception exc)
      {
        logger.LogException(exc);
      }
    }

    /// <summary>
    /// Shared by Reply, ReplyAll and Forward. It blocks drafts and removed accounts but does not
    /// exclude temp messages.
    /// </summary>
    private bool OnReplyCanExecute()
    {
      return !this.AccountRemoved && !this.FolderFlags.HasFlag(FolderFlags.Drafts);
    }

    private void OnReplyExecuted()
    {
      try
      {
        this.ReplyToMessage(MailComposeType.Reply);
      }
      catch (Exception exc)
      {
        logger.LogException(exc);
      }
    }

    private void OnReplyAllExecuted()
    {
      try
      {
        this.ReplyToMessage(MailComposeType.ReplyAll);
      }
      catch (Exception exc)
      {
        logger.LogException(exc);
      }
    }

    private void OnForwardExecuted()
    {
      try
      {
        this.ReplyToMessage(MailComposeType.Forward);
      }
      catch (Exception exc)
      {
        logger.LogException(exc);
      }
    }

    /// <summary>
    /// Junk is unavailable for temp messages, drafts, and messages already in a folder with the
    /// Junk attribute.
    /// </summary>
    private bool OnMoveToJunkCanExecute()
    {
      return !this.AccountRemoved && !this.IsTemp && !this.FolderAttributes.HasFlag(MailFolderAttributes.Junk) && !this.FolderFlags.HasFlag(FolderFlags.Drafts);
    }

    /// <summary>
    /// The Id is captured before the background move, so the thread-pool lambda does not read the
    /// property while it may be changing. After the local move the window closes and the account's
    /// dependent commands run, with any exceptions dropped.
    /// </summary>
    private async void OnMoveToJunkExecuted()
    {
      if (!this.CheckMessageExistsAndFullyDownloaded(true))
        return;

      int messageId = this.Id;

      // When the message already sits in a Junk folder the move is skipped, but the window still
      // closes and dependent commands still run.
      if (!this.FolderAttributes.HasFlag(MailFolderAttributes.Junk))
      {
        await Task.Run(() => this.MailAccount.MoveMessagesToJunk(this.FolderId, new int[] { messageId }));
      }

      // The window closes before the network step, so the user does not wait for the server.
      this.PerformClose = true;

      await this.exceptionHelper.HandleExceptionsWithActionAsync(async () =>
      {
        await this.MailAccount.Commands.ExecuteDependentCommandsAsync(CancellationToken.None, false);
      }, (exc, op) =>
      {
        // Suppress exceptions
      }, "ExecuteDependentCommandsAfterMoveToJunk");
    }

    private void OnMoveToExecuted()
    {
      return;
    }

    private bool OnDeleteCanExecute()
    {
      return !this.AccountRemoved && !this.IsTemp;
    }

    /// <summary>
    /// In a Deleted Items folder, delete means permanent removal and goes through the confirmation
    /// path. In any other folder the message is moved to trash. The confirmation method is async
    /// void and is not awaited.
    /// </summary>
    private async void OnDeleteExecuted()
    {
      if (this.CheckMessageExistsAndFullyDownloaded(true))
      {
        if (this.FolderAttributes.HasFlag(MailFolderAttributes.DeletedItems))
        {
          this.ShowPermanentDeleteConfirmation();
        }
        else
        {
          await this.DeleteMailMessages(false);
        }
      }
    }

    /// <summary>
    /// Archive is unavailable for temp messages, drafts, and messages already in an Archive folder.
    /// </summary>
    private bool OnArchiveCanExecute()
    {
      return !this.AccountRemoved && !this.IsTemp && !this.FolderAttributes.HasFlag(MailFolderAttributes.Archive) && !this.FolderFlags.HasFlag(FolderFlags.Drafts);
    }

    private async void OnArchiveExecuted()
    {
      if (!this.CheckMessageExistsAndFullyDownloaded(true))
        return;

      int messageId = this.Id;
      // UpdateFolder changes FolderId to the archive folder once the move is stored.
      int folderId = this.FolderId;

      if (!this.FolderAttributes.HasFlag(MailFolderAttributes.Archive))
      {
        await Task.Run(() => this.MailAccount.MoveMessagesToArchive(this.FolderId, new int[] { messageId }));
      }

      this.PerformClose = true;

      await this.exceptionHelper.HandleExceptionsWithActionAsync(async () =>
      {
        // Syncs the captured source folder, not this.FolderId, which may already point at the
        // archive folder by this time.
        await this.MailAccount.Commands.SyncClientToServerAsync(folderId, CancellationToken.None);
      }, (exc, op) =>
      {
        // Suppress exceptions
      }, "SyncClientToServer");
    }

    private void OnPreviousMessageExecuted()
    {
      return;
    }

    private void OnNextMessageExecuted()
    {
      return;
    }

    /// <summary>
    /// Opens a compose window for the reply, reply-all or forward. The callback shows a
    /// notification only when the compose notification reports a false Result.
    /// </summary>
    private void ReplyToMessage(MailComposeType mailComposeType)
    {
      if (!this.CheckMessageExistsAndFullyDownloaded(true))
        return;

      var messageId = this.Id;

      this.OpenComposeEmailWindowInteraction.ShowComposeWindowFollowUpMail(new ComposeFollowUpMailNotification
      {
        MailComposeType = mailComposeType,
        MessageId = messageId,
        MailAccount = this.MailAccount,
        SourceAccount = this.SourceAccount
      }, (followUpMailNotification) =>
      {
        if (!followUpMailNotification.Result)
        {
          var notification = new Notification
          {
            Title = this.localization.Localize("OSM_CannotReplyCaption"),
            Content = this.localization.Localize("OSM_CannotReplyMesssage")
          };
          this.NotificationDialogInteraction.ShowDialog(notification);
        }
      });
    }

    /// <summary>
    /// When the user has turned off the permanent-delete prompt, the delete runs at once. Otherwise
    /// the deletion waits for the dialog's close callback.
    /// </summary>
    private async void ShowPermanentDeleteConfirmation(bool deleteAll = false)
    {
      var notification = new DialogConfirmation()
      {
        Title = this.localization.Localize("OSM_ConfirmPermanentDeleteTitle"),
        Content = this.localization.Localize("OSM_ConfirmPermanentDeleteMessage"),
      };

      if (this.userSettings.SkipConfirmPermanentDeleteOfMessage)
      {
        await this.DeleteMailMessages(true, deleteAll);
      }
      else
      {
        this.ConfirmationPermanentDeleteInteraction.ShowDialog(notification, (c) => OnPermanentDeleteDialogClosed(c, deleteAll));
      }
    }

    /// <summary>
    /// A checked answer, yes or no, means the "don't ask again" box was ticked. The setting is
    /// saved either way, so later calls to ShowPermanentDeleteConfirmation delete straight away
    /// without showing the dialog.
    /// </summary>
    private async void OnPermanentDeleteDialogClosed(DialogConfirmation dialogConfirmation, bool deleteAll = false)
    {
      if (dialogConfirmation.ConfirmResult == MessageBoxResult.CheckedYes || dialogConfirmation.ConfirmResult == MessageBoxResult.CheckedNo)
      {
        this.userSettings.SkipConfirmPermanentDeleteOfMessage = true;
        this.userSettings.Save();
      }

      // Only a Yes answer, checked or not, deletes. No, checked or not, and any other result leave
      // the message in place.
      if (dialogConfirmation.ConfirmResult == MessageBoxResult.Yes || dialogConfirmation.ConfirmResult == MessageBoxResult.CheckedYes)
      {
        await this.DeleteMailMessages(true, deleteAll);
      }
    }

    /// <summary>
    /// Id and FolderId are captured first so the background move and the later sync use the values
    /// from before the move. For example, a non-permanent delete from Inbox moves the message to
    /// trash. A permanent delete, or any delete from Deleted Items, marks it deleted locally
    /// instead. In both cases the source folder is then synced to the server with exceptions
    /// suppressed.
    /// </summary>
    private async Task DeleteMailMessages(bool isPermanent, bool isDeleteAll = false)
    {
      var messageId = this.Id;
      var folderId = this.FolderId;

      if (!isPermanent && !this.FolderAttributes.HasFlag(MailFolderAttributes.DeletedItems))
      {
        await Task.Run(() => this.MailAccount.MoveMessagesToTrash(folderId, new int[] { messageId }));
      }
      else
      {
        this.MailAccount.MailMessages.MarkMessagesAsDeleted(new int[] { messageId }, folderId);
      }

      this.PerformClose = true;

      await this.exceptionHelper.HandleExceptionsWithActionAsync(async () =>
      {
        await this.MailAccount.Commands.SyncClientToServerAsync(folderId, CancellationToken.None);
      }, (exc, op) =>
      {
        // Suppress exceptions
      }, "SyncClientToServer");
    }

    /// <summary>
    /// Existence is checked before content, so only one of the two dialogs can appear, and both
    /// share a title. For temp messages both checks return true, so this check always passes.
    /// </summary>
    private bool CheckMessageExistsAndFullyDownloaded(bool showErrorDialog)
    {
      var result = true;

      if (!this.MessageExists())
      {
        if (showErrorDialog)
        {
          var notification = new Notification
          {
            Title = this.localization.Localize("OSM_ComposeMailMessageNotFullyDownloadedErrorTitle"),
            Content = this.localization.Localize("OSM_MailMessageDoesNotExistErrorMessage")
          };
          this.ErrorDialogInteraction.ShowDialog(notification);
        }

        result = false;
      }
      else if (!this.AllPartsHaveContent())
      {
        if (showErrorDialog)
        {
          var notification = new Notification
          {
            Title = this.localization.Localize("OSM_ComposeMailMessageNotFullyDownloadedErrorTitle"),
            Content = this.localization.Localize("OSM_ComposeMailMessageNotFullyDownloadedErrorMessage")
          };
          this.ErrorDialogInteraction.ShowDialog(notification);
        }

        result = false;
      }

      return result;
    }

    /// <summary>
    /// Temp messages can be saved only when they are attached RFC822 messages, because
    /// DownloadMessageAsync can read those from a message part.
    /// </summary>
    private bool OnSaveMessageCanExecute()
    {
      return !this.AccountRemoved && (!this.IsTemp || this.IsRfc822);
    }

    /// <summary>
    /// Flow: build a default file name, ask for a path, download into a unique temp .eml file, and
    /// fall back to the locally stored MIME stream if the download did not produce the file. The
    /// temp file is then moved onto the chosen path. Any exception is logged and its message shown
    /// in the error dialog.
    /// </summary>
    private async void OnSaveMessageCommand()
    {
      try
      {
        if (!this.CheckMessageExistsAndFullyDownloaded(true))
          return;

        var subject = this.Subject + ".eml";
        // Characters that are illegal in file names are replaced with '_' before the subject is
        // offered as the default name.
        subject = this.fileUtils.ReplaceIllegalCharsInFileName(subject, '_');
        var saveFilePath = this.inputOutputService.SaveFileDialog(null, subject, this.localization.Localize("OSM_SaveMailMessageAsTitle"));

        // A null path means the user dismissed the save dialog, so nothing is downloaded.
        if (saveFilePath != null)
        {
          try
          {
            await this.downloadMessageSemaphore.WaitAsync();

            // A GUID file name keeps concurrent or repeated saves from colliding in the user temp
            // directory.
            var tempFilePath = $"{this.settings.UserTempDir}\\{System.Guid.NewGuid()}.eml";

            using (var cts = new CancellationTokenSource(this.downloadMessageTimeoutMilliseconds))
            {
              var downloadMessageResult = await this.DownloadMessageAsync(tempFilePath, cts);
              // The local copy is used only when the user did not cancel, the message belongs to
              // an account, and the download left no file, for example after the 5000 ms token
              // expired.
              if (!downloadMessageResult.IsUserCancelled && this.MailAccount != null && !File.Exists(tempFilePath))
              {
                using (var messageStream = this.MailAccount.MailMessages.GetMimeMessageStream(this.Id))
                {
                  using (var fileStream = new FileStream(tempFilePath, FileMode.Create))
                  {
                    messageStream.CopyTo(fileStream);
                  }
                }
              }

              if (File.Exists(tempFilePath))
              {
                // File.Move does not overwrite, so an existing target chosen in the save dialog is
                // deleted first.
                if (File.Exists(saveFilePath))
                {
                  File.Delete(saveFilePath);
                }

                File.Move(tempFilePath, saveFilePath);
              }
              else if (!downloadMessageResult.IsUserCancelled)
              {
                var notification = new Notification
                {
                  Title = this.localization.Localize("OSM_MailMessageDownloadFailedTitle"),
                  Content = this.localization.Localize("OSM_MailMessageDownloadFailedMessage")
                };
                this.ErrorDialogInteraction.ShowDialog(notification);
              }
            }
          }
          finally
          {
            this.downloadMessageSemaphore.Release();
          }
        }
      }
      catch (System.Exception exc)
      {
        this.logger.LogException(exc);

        var notification = new Notification
        {
          Title = this.localization.Localize("OSM_ErrorDialogCaption"),
          Content = exc.Message
        };
        this.ErrorDialogInteraction.ShowDialog(notification);
      }
    }

    /// <summary>
    /// For account messages the download starts on the thread pool and is not awaited here. Its
    /// continuation closes the progress dialog on the UI dispatcher whenever the download finishes,
    /// fails or is cancelled. IsUserCancelled is filled in by the dialog's close callback.
    /// </summary>
    private async Task<DownloadMessageResult> DownloadMessageAsync(string tempFilePath, CancellationTokenSource cts)
    {
      var result = new DownloadMessageResult();

      if (this.MailAccount != null)
      {
        Task.Run(async () => await this.MailAccount.DownloadMessageAsync(this.Id, tempFilePath, cts.Token))
          .ContinueWith((t) =>
          {
            this.uiDispatcher.InvokeAsync(() =>
            {
              this.DownloadMessageDialogInteraction.CloseDialog();
            });
          }).Forget(this.logger);

        var dialogNotification = new DialogConfirmation
        {
          Title = this.localization.Localize("OSM_DownloadMessageDialogTitle"),
          Content = this.localization.Localize("OSM_DownloadMessageDialogMessage")
        };

        this.DownloadMessageDialogInteraction.ShowDialog(dialogNotification, (n) =>
        {
          try
          {
            // Closing the dialog cancels a download that is still running. The source may already
            // be disposed by the using block in OnSaveMessageCommand, hence the
            // ObjectDisposedException catch.
            cts.Cancel();
          }
          catch (ObjectDisposedException)
          { }

          // Only an explicit Cancel result counts as the user cancelling.
          result.IsUserCancelled = (n.ConfirmResult == MessageBoxResult.Cancel);
        });
      }
      else if (this.IsRfc822)
      {
        System.IO.Stream rfc822Stream = null;
        try
        {
          var account = (this.Rfc822Account != null ? this.application.GetMailAccount(this.Rfc822Account) : null);
          if (account != null)
          {
            rfc822Stream = await account.MessageParts.GetContentStream(this.Rfc822MessagePartId.Value);
          }
          else
          {
            rfc822Stream = await this.application.Temp.GetContentStream(this.Rfc822MessagePartId.Value);
          }

          using (var fileStream = new FileStream(tempFilePath, FileMode.Create))
          {
            rfc822Stream.CopyTo(fileStream);
          }
        }
        finally
        {
          // The stream is disposed even if the copy throws.
          rfc822Stream?.Dispose();
        }
      }

      // A temp message that is not RFC822 writes nothing, so the caller finds no file and reports
      // a download failure.
      return result;
    }


    private void MailMessagesDeletedHandler(object sender, MailMessagesDeleted args)
    {
      var deletedMessage = args.Messages?.Where(m => m.Id == this.Id).FirstOrDefault();
    }

    /// <summary>
    /// Events carry batches of messages, so the one with this message's Id is picked out. Updates
    /// to other messages are ignored.
    /// </summary>
    private void MailMessagesUpdatedHandler(object sender, MailMessagesUpdated args)
    {
      var updatedMessage = args.Messages?.Where(m => m.Id == this.Id).FirstOrDefault();
      if (updatedMessage != null)
      {
        this.SetFlagProperties(updatedMessage);
        this.UpdateFolder(updatedMessage);
      }
    }

    /// <summary>
    /// Going through the setters raises Unread and IsFlagged notifications only when the flag
    /// values actually differ.
    /// </summary>
    private void SetFlagProperties(IMailMessageSummaryLight mailSummary)
    {
      if (mailSummary != null)
      {
        this.OriginalFlags = mailSummary.OriginalFlags;
        this.ModifiedFlagsBits = mailSummary.ModifiedFlagsBits;
        this.IsImportant = mailSummary.Importance == MailImportance.High;
      }
    }

    /// <summary>
    /// A move is applied only when the folder id changed and the account can resolve the new
    /// folder. Command predicates are then re-queried because they depend on folder attributes and
    /// flags. For example, after an archive the Archive attribute appears and ArchiveCommand
    /// becomes disabled.
    /// </summary>
    private void UpdateFolder(IMailMessageSummaryLight summary)
    {
      if (summary != null && this.FolderId != summary.FolderId)
      {
        var folder = this.MailAccount?.Folders.GetFolder(summary.FolderId);
        if (folder != null)
        {
          this.FolderId = folder.Id;
          this.FolderAttributes = folder.FolderAttributes;
          this.FolderFlags = folder.FolderFlags;
          this.RaiseCanExecuteChangedForAllCommands();
        }
      }
    }

    /// <summary>
    /// Accounts are compared by Id, so removing any other account leaves this window's commands
    /// enabled.
    /// </summary>
    private void AccountRemoving(object sender, AccountEventArgs args)
    {
      if (this.MailAccount != null)
      {
        if (this.MailAccount.Account.Id == args.Account.Id)
        {
          this.AccountRemoved = true;
        }
      }
    }

    #region IMailMessageSummaryLight Members

    /// <summary>
    /// Unread and IsFlagged are derived from CombinedFlags, so they are notified together with the
    /// flag source. Assigning an unchanged value raises nothing.
    /// </summary>
    public MailMessageFlags OriginalFlags
    {
      get { return this.originalFlags; }
      set
      {
        if (this.originalFlags != value)
        {
          this.originalFlags = value;
          this.RaisePropertyChanged(nameof(this.OriginalFlags));
          this.RaisePropertyChanged(nameof(this.Unread));
          this.RaisePropertyChanged(nameof(this.IsFlagged));
        }
      }
    }

    public int ModifiedFlagsBits
    {
      get { return this.modifiedFlagsBits; }
      set
      {
        if (this.modifiedFlagsBits != value)
        {
          this.modifiedFlagsBits = value;
          this.RaisePropertyChanged(nameof(this.ModifiedFlagsBits));
          this.RaisePropertyChanged(nameof(this.Unread));
          this.RaisePropertyChanged(nameof(this.IsFlagged));
        }
      }
    }

    /// <summary>
    /// Recomputed on each read from OriginalFlags and ModifiedFlagsBits, with no cached copy.
    /// </summary>
    public MailMessageFlags CombinedFlags => MailMessageSummaryFlagsHelper.CalculateCombinedFlags(this);

    /// <summary>
    /// Unlike the flag-source setters, this setter raises PropertyChanged even when the value is
    /// unchanged.
    /// </summary>
    public bool Unread
    {
      get { return !this.CombinedFlags.HasFlag(MailMessageFlags.Seen); }
      set
      {
        if (value == true)
        {
          MailMessageSummaryFlagsHelper.ClearFlags(this, MailMessageFlags.Seen);
        }
        else
        {
          MailMessageSummaryFlagsHelper.SetFlags(this, MailMessageFlags.Seen);
        }

        this.RaisePropertyChanged(nameof(this.Unread));
      }
    }

    /// <summary>
    /// Setting true sets the Flagged flag and setting false clears it, through the same helper as
    /// Unread. PropertyChanged is raised on every assignment.
    /// </summary>
    public bool IsFlagged
    {
      get { return this.CombinedFlags.HasFlag(MailMessageFlags.Flagged); }
      set
      {
        if (value == true)
        {
          MailMessageSummaryFlagsHelper.SetFlags(this, MailMessageFlags.Flagged);
        }
        else
        {
          MailMessageSummaryFlagsHelper.ClearFlags(this, MailMessageFlags.Flagged);
        }

        this.RaisePropertyChanged(nameof(this.IsFlagged));
      }
    }

    /// <summary>
    /// Held apart from Importance and refreshed only from update events and the constructor.
    /// Changing Importance does not change it.
    /// </summary>
    public bool IsImportant
    {
      get { return this.isImportant; }
      set
      {
        if (value != this.isImportant)
        {
          this.isImportant = value;
          this.RaisePropertyChanged(nameof(this.IsImportant));
        }
      }
    }

    #endregion

    /// <summary>
    /// A message with no account is not stored in any account, so store lookups are skipped and
    /// account-bound commands are disabled.
    /// </summary>
    public bool IsTemp
    {
      get { return this.MailAccount == null; }
    }

    /// <summary>
    /// Set when the message is an attached message read from a message part rather than from an
    /// account's message store.
    /// </summary>
    public bool IsRfc822
    {
      get { return this.Rfc822MessagePartId != null; }
    }

    /// <summary>
    /// Temp messages are reported as existing without any lookup.
    /// </summary>
    public bool MessageExists()
    {
      var result = true;
      if (!IsTemp)
      {
        result = this.MailAccount.MailMessages.MessageExists(this.Id);
      }
      return result;
    }

    /// <summary>
    /// Loads the message with its parts only to collect the part ids, then asks the account's part
    /// store whether each one has content. Temp messages return true.
    /// </summary>
    public bool AllPartsHaveContent()
    {
      var result = true;
      if (!this.IsTemp)
      {
        var allParts = this.MailAccount.MailMessages.GetWithAddressesAndParts(this.Id).MessageParts.Select(p => p.Id).ToList();
        result = this.MailAccount.MessageParts.AllPartsHaveContent(allParts);
      }
      return result;
    }
  }
}
