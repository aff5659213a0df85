/*
 * Reply, Reply All and Forward commands for one message, all sharing a single can-execute rule.
 * The rule blocks them when there is no message or the message's folder attributes include Drafts.
 * Running a command first checks that the message exists and is fully downloaded, then raises the
 * compose interaction with the compose type, message id and accounts. If that interaction returns
 * false, a cannot-reply notification is shown. Setting MailMessage refreshes all three commands.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using OfficeStrings = OfficeSuite.Localization.Resources.OfficeStrings;

namespace OfficeSuite.Mail.Wpf.ViewModels;

public class MailMessageActionsViewModel : BindableBase
{
    private DelegateCommand replyCommand;
    /// <summary>
    /// Writing to this public field directly skips the MailMessage setter, so the commands' enabled
    /// state is not refreshed.
    /// </summary>
    public MailMessageViewModel mailMessage;
    private readonly ILogger logger;

    public DelegateCommand ReplyCommand
    {
        get { return replyCommand; }
        set { SetProperty(ref replyCommand, value); }
    }
    public DelegateCommand ReplyAllCommand { get; set; }
    public DelegateCommand ForwardCommand { get; set; }

    public InteractionRequest<object, bool> OpenComposeEmailWindowInteraction { get; } = new();

    public InteractionRequest<QuareFen.Wpf.InteractionRequest.Notification> NotificationDialogInteraction { get; } = new();

    public MailMessageActionsViewModel(ILogger logger, MailMessageViewModel mailMessage)
    {
        // This runs before the commands exist. The setter's RaiseCanExecuteChanged uses
        // null-conditional calls, so it does nothing instead of throwing.
        MailMessage = mailMessage;
        ReplyCommand = new DelegateCommand(OnReplyExecuted, OnReplyCanExecute) { IsActive = true };
        ReplyAllCommand = new DelegateCommand(OnReplyAllExecuted, OnReplyCanExecute) { IsActive = true };
        ForwardCommand = new DelegateCommand(OnForwardExecuted, OnReplyCanExecute) { IsActive = true };

        this.logger = logger;
    }

    public void RaiseCanExecuteChanged()
    {
        ReplyCommand?.RaiseCanExecuteChanged();
        ReplyAllCommand?.RaiseCanExecuteChanged();
        ForwardCommand?.RaiseCanExecuteChanged();
    }

    private bool OnReplyCanExecute()
    {
        // The Drafts attribute on the message's folder disables all three commands, as does a
        // missing message.
        bool isMissingOrDraft = mailMessage == null || mailMessage.FolderAttributes.HasFlag(OfficeSuite.Mail.Common.Enums.MailFolderAttributes.Drafts);
        return !isMissingOrDraft;
    }

    private void OnReplyExecuted()
    {
        ReplyToMessage(MailComposeType.Reply).Forget(logger);
    }

    private void OnReplyAllExecuted()
    {
        ReplyToMessage(MailComposeType.ReplyAll).Forget(logger);
    }

    private void OnForwardExecuted()
    {
        ReplyToMessage(MailComposeType.Forward).Forget(logger);
    }

    public MailMessageViewModel MailMessage
    {
        get { return mailMessage; }
        set
        {
            if (mailMessage != value)
            {
                mailMessage = value;
                RaisePropertyChanged(nameof(MailMessage));
                RaiseCanExecuteChanged();
            }
        }
    }

    private async Task ReplyToMessage(MailComposeType mailComposeType)
    {
        // mailMessage is not checked for null here, so the code depends on the can-execute rule
        // having excluded that case. If the message is missing or not fully downloaded, the method
        // ends without any dialog.
        var messageExistsAndFullyDownloaded = await mailMessage.CheckMessageExistsAndFullyDownloaded(true);
        if (messageExistsAndFullyDownloaded)
        {
            // These fields are read after an await, so a MailMessage change during the check makes
            // them use the new message.
            var messageId = mailMessage.Id;
            if (!await OpenComposeEmailWindowInteraction.RaiseAsync(
                new ComposeFollowUpMailNotification()
                {
                    MailComposeType = mailComposeType,
                    MessageId = messageId,
                    Account = mailMessage.Account,
                    SourceAccount = mailMessage.SourceAccount
                }))
            {
                // Shown only when the compose interaction reports false, for example when no
                // compose window could be opened for the message.
                var notification = new QuareFen.Wpf.InteractionRequest.Notification(OfficeStrings.OSM_CannotReplyCaption, OfficeStrings.OSM_CannotReplyMesssage);
                await NotificationDialogInteraction.RaiseAsync(notification);
            }
        }
    }
}
