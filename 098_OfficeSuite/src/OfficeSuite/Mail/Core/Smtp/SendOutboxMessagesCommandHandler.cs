using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MimeKit;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Core.Smtp.Commands;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;

namespace OfficeSuite.Mail.Core.Smtp;

/// <summary>
/// Sends the messages waiting in the account's outbox over its signed-in SMTP connection. A sent message moves to the
/// sent folder, to be appended there at the server, where the account keeps copies of sent mail, and is deleted
/// otherwise; a message that fails is reported and stays in the outbox, where later runs pass it over.
/// </summary>
internal class SendOutboxMessagesCommandHandler : ICommandHandler<SendOutboxMessagesCommand, CommandExecutionContext>
{
    private readonly ILogger logger;
    private readonly IMailAccountDbContext mailAccountDbContext;
    private readonly MailMessageUtils mailMessageUtils;
    private readonly IOutboundConnection outboundConnection;
    private readonly IObserver<ActivityInfo> activityObserver;
    private readonly IAccountSettingsService accountSettingsService;
    private readonly IMailFolderStructure folderStructure;
    private readonly IFailedOutboxMessagesService failedOutboxMessagesService;
    private readonly IObserver<MessageSentEventArgs> messageSentObserver;

    public SendOutboxMessagesCommandHandler(ILogger logger, IMailAccountDbContext mailAccountDbContext, MailMessageUtils mailMessageUtils,
        IOutboundConnection outboundConnection, IObserver<ActivityInfo> activityObserver, IAccountSettingsService accountSettingsService,
        IMailFolderStructure folderStructure, IFailedOutboxMessagesService failedOutboxMessagesService, IObserver<MessageSentEventArgs> messageSentObserver)
    {
        this.logger = logger;
        this.mailAccountDbContext = mailAccountDbContext;
        this.mailMessageUtils = mailMessageUtils;
        this.outboundConnection = outboundConnection;
        this.activityObserver = activityObserver;
        this.accountSettingsService = accountSettingsService;
        this.folderStructure = folderStructure;
        this.failedOutboxMessagesService = failedOutboxMessagesService;
        this.messageSentObserver = messageSentObserver;
    }

    public Task Execute(SendOutboxMessagesCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        logger.LogInfo("SendOutboxMessagesCommand: executing...");

        var outbox = mailAccountDbContext.Folders.AsEnumerable().SingleOrDefault(f => f.IsOutbox());
        if (outbox == null)
        {
            logger.LogError("SendOutboxMessagesCommand: Outbox folder missing.");
            return Task.CompletedTask;
        }

        var mailMessages = mailAccountDbContext.MailMessageSummaries
            .GetMessagesByFolderAndNotIn(outbox.Id, failedOutboxMessagesService.GetAllFailedOutboxMessageIds().ToList())
            .Where(m => !m.CombinedFlags.HasFlag(MailMessageFlags.Deleted))
            .ToList();
        if (mailMessages.Count == 0)
        {
            logger.LogInfo("SendOutboxMessagesCommand: No messages to send.");
            return Task.CompletedTask;
        }

        folderStructure.EnsureLocalFolders();
        foreach (var mailMessage in mailMessages)
        {
            // Checked between messages: a message being sent is allowed to finish.
            gracefulCancellationToken.ThrowIfCancellationRequested();

            var tempFilePath = string.Empty;
            try
            {
                tempFilePath = mailMessageUtils.WriteToFile(mailMessage.Id);
                using (var mimeMessage = MimeMessage.Load(tempFilePath))
                {
                    outboundConnection.Send(mimeMessage, shutdownCancellationToken);
                }
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                logger.LogError($"SendOutboxMessagesCommand: {ex.Message}");
                activityObserver.OnNext(new ActivityInfo(Activity.MessageSendFailed, ActivityType.Error, ex.Message ?? "", mailMessage.Id));
                failedOutboxMessagesService.AddFailedOutboxMessageId(mailMessage.Id);
                continue;
            }
            finally
            {
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }

            MoveToSentFolderOrDelete(mailMessage);
            messageSentObserver.OnNext(new MessageSentEventArgs(mailMessage.Id));
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// The setting is read for each sent message, so a change during a run applies to the messages that follow.
    /// </summary>
    private void MoveToSentFolderOrDelete(MailMessageSummary mailMessage)
    {
        var sentFolder = accountSettingsService.GetValue<bool>(MailAccountSettingsDefinitions.CanAppendToSentFolder)
            ? mailAccountDbContext.Folders.AsEnumerable().FirstOrDefault(f => f.IsSent())
            : null;
        if (sentFolder == null)
        {
            mailAccountDbContext.MailMessageSummaries.Delete(mailMessage);
            return;
        }

        mailMessage.FolderId = sentFolder.Id;
        mailMessage.Append = true;
        mailMessage.CopyOf = null;
        MailMessageSummaryFlagsHelper.SetFlags(mailMessage, MailMessageFlags.Seen);
        mailAccountDbContext.MailMessageSummaries.Update(mailMessage);
    }
}
