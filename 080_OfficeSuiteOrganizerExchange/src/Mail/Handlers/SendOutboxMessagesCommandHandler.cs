/*
 * Sends the messages waiting in the local outbox through Exchange Web Services, one at a time. It
 * skips messages already recorded as failed and messages flagged as deleted. Each message is
 * written to a temporary MIME file and parsed. A message carrying the calendar-forward header is
 * sent as a response built from the matching Exchange calendar event; any other message is sent as
 * its raw MIME. A sent message has its summary removed and observers notified. A message that
 * fails is added to the failed list so later runs skip it, except in the cases where the code
 * deliberately leaves it eligible for retry.
 */
using Microsoft.Exchange.WebServices.Data;
using MimeKit;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Core.Smtp.Commands;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Data;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Exchange.Calendar.Services.Events.Internal;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;
using ILogger = OfficeSuite.Framework.ILogger;
using ResponseMessage = Microsoft.Exchange.WebServices.Data.ResponseMessage;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers
{
    /// <summary>
    /// Runs SendOutboxMessagesCommand inside an Exchange execution context, which supplies the
    /// ExchangeService used for every send; all other collaborators come through the constructor.
    /// </summary>
    internal class SendOutboxMessagesCommandHandler : ICommandHandler<SendOutboxMessagesCommand, ExchangeCommandExecutionContext>
    {

        private readonly ILogger logger;
        private readonly IMailAccountDbContext mailAccountDbContext;
        private readonly MailMessageUtils mailMessageUtils;
        private readonly IObserver<ActivityInfo> activityObserver;
        private readonly IAccountSettingsService accountSettingsService;
        private readonly IMailFolderStructure folderStructure;
        /// <summary>
        /// Holds the IDs of outbox messages that failed earlier; Execute reads it to exclude them
        /// and adds to it when a send fails.
        /// </summary>
        private readonly IFailedOutboxMessagesService failedOutboxMessagesService;
        /// <summary>
        /// Receives a MessageSentEventArgs only after a message was sent and its summary was
        /// deleted from the repository.
        /// </summary>
        private readonly IObserver<MessageSentEventArgs> messageSentObservable;
        private readonly IMessagePartDataService messagePartDataService;
        private readonly IMailMessageDataService mailMessageDataService;
        /// <summary>
        /// Maps a local calendar item to its Exchange RemoteId, which is needed to forward an
        /// event.
        /// </summary>
        private readonly IRemoteItemIdMapProvider remoteItemIdMapProvider;
        /// <summary>
        /// Produces the Exchange ResponseMessage used to forward a calendar event or one of its
        /// occurrences.
        /// </summary>
        private readonly IExchangeEventForwarder exchangeEventForwarder;
        private readonly Account account;
        private readonly ITelemetry telemetry;

        public SendOutboxMessagesCommandHandler(ILogger logger,
            IMailAccountDbContext mailAccountDbContext,
            MailMessageUtils mailMessageUtils,
            IObserver<ActivityInfo> activityObserver,
            IAccountSettingsService accountSettingsService,
            IMailFolderStructure folderStructure,
            IFailedOutboxMessagesService failedOutboxMessagesService,
            IObserver<MessageSentEventArgs> messageSentObservable,
            IMessagePartDataService messagePartDataService,
            IMailMessageDataService mailMessageDataService,
            IRemoteItemIdMapProvider remoteItemIdMapProvider,
            IExchangeEventForwarder exchangeEventForwarder,
            Account account,
            ITelemetry telemetry)
        {
            this.logger = logger;
            this.mailAccountDbContext = mailAccountDbContext;
            this.mailMessageUtils = mailMessageUtils;
            this.activityObserver = activityObserver;
            this.accountSettingsService = accountSettingsService;
            this.folderStructure = folderStructure;
            this.failedOutboxMessagesService = failedOutboxMessagesService;
            this.messageSentObservable = messageSentObservable;
            this.messagePartDataService = messagePartDataService;
            this.mailMessageDataService = mailMessageDataService;
            this.remoteItemIdMapProvider = remoteItemIdMapProvider;
            this.exchangeEventForwarder = exchangeEventForwarder;
            this.account = account;
            this.telemetry = telemetry;
        }

        /// <summary>
        /// Only gracefulCancellationToken is checked between messages and passed to the Exchange
        /// send calls. A cancellation or a spooler-handled exception stops the loop, while any
        /// other exception is logged and the loop moves on to the next message.
        /// </summary>
        public async Task Execute(SendOutboxMessagesCommand command, ExchangeCommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
        {
            logger.LogInfo("SendOutboxMessagesCommand: executing...");

            var mailMessages = Enumerable.Empty<MailMessageSummary>();
            // AsEnumerable makes IsOutbox run in memory on every folder. SingleOrDefault yields
            // null when there is no outbox and throws when more than one folder matches.
            var outbox = mailAccountDbContext.Folders.AsEnumerable()
                .Where(f => f.IsOutbox())
                .SingleOrDefault();
            if (outbox != null)
            {
                // The failed IDs are gathered into a list before the query, so those messages are
                // excluded from this run.
                var ignoreIds = failedOutboxMessagesService.GetAllFailedOutboxMessageIds().ToList();
                mailMessages = mailAccountDbContext.MailMessageSummaries
                    .GetMessagesByFolderAndNotIn(outbox.Id, ignoreIds);

                // Messages that carry the Deleted flag stay in the outbox but are never sent.
                mailMessages = mailMessages.Where(x => !x.CombinedFlags.HasFlag(MailMessageFlags.Deleted));
            }
            else
            {
                logger.LogError("SendOutboxMessagesCommand: Outbox folder missing.");
            }
            
            if (mailMessages.Any())
            {
                // Local folders are only ensured when at least one message is going to be sent.
                folderStructure.EnsureLocalFolders();

                foreach (var mailMessage in mailMessages)
                {
                    // Cancellation is checked before each message, so messages sent earlier in the
                    // loop stay sent.
                    gracefulCancellationToken.ThrowIfCancellationRequested();

                    var isDataSent = false;
                    // Despite its name, this flag marks every case where a failed message must not
                    // be added to the failed list, so it remains eligible for the next run.
                    bool shouldDeleteUserMessageOnUserRequestCancellation = false;
                    var tempFilePath = string.Empty;

                    try
                    {
                        // The returned path is deleted in the finally block whether the send
                        // succeeds or not.
                        tempFilePath = mailMessageUtils.WriteToFile(mailMessage.Id);

                        using (FileStream mimeMessageStream = new FileStream(tempFilePath, FileMode.Open, FileAccess.Read))
                        using (var mimeMessage = MimeMessage.Load(mimeMessageStream))
                        {
                            var exchangeService = context.ExchangeService;

                            // The presence of this header marks the message as a forward of a
                            // calendar event, and its value must parse as the local calendar item
                            // ID.
                            var imipForwardHeader = mimeMessage.Headers.FirstOrDefault(h => h.Field == "X-OSM-ImipForward");
                            if (imipForwardHeader is not null)
                            {
                                if (!ulong.TryParse(imipForwardHeader.Value, out var remoteId))
                                {
                                    throw new InvalidOperationException("Message could not be sent because the message metadata contains invalid event identifier.");
                                }

                                var remoteItemIdMap = remoteItemIdMapProvider.GetRemoteItemIdMap(
                                    new AccountItem(account, (int)remoteId), AccountItemType.Calendar);
                                if (remoteItemIdMap == null)
                                {
                                    throw new InvalidOperationException("Message could not be sent because the forwarded calendar event no longer exists.");
                                }

                                // An empty RemoteId means the event has not reached Exchange yet.
                                // The flag keeps the message out of the failed list so a later run
                                // can retry it once the event is synchronized.
                                if (string.IsNullOrEmpty(remoteItemIdMap.RemoteId))
                                {
                                    shouldDeleteUserMessageOnUserRequestCancellation = true;
                                    throw new InvalidOperationException("Message could not be sent because the forwarded calendar event is not synchronized yet.");
                                }

                                // Stays 0 when the occurrence header is absent; a header that is
                                // present but does not parse as a long aborts the send.
                                long recurrenceId = 0;
                                var newOccurrenceHeader = mimeMessage.Headers.FirstOrDefault(h => h.Field == "X-OSM-ImipForward-NewOccurrence-RecurrenceId");
                                if (newOccurrenceHeader is not null && !long.TryParse(newOccurrenceHeader.Value, out recurrenceId))
                                {
                                    throw new InvalidOperationException("Message could not be sent because the forwarded calendar event has invalid recurrence id.");
                                }

                                // A null result means the event data could not be fetched, and the
                                // message is treated as a failure.
                                var event_ = exchangeEventForwarder.GetEventResponseMessage(exchangeService, remoteItemIdMap.RemoteId,
                                    recurrenceId, gracefulCancellationToken);
                                if (event_ is null)
                                {
                                    throw new InvalidOperationException("Message could not be sent because the reserver event data could not be retrieved.");
                                }

                                await SendAppointmentResponseMessageAsync(mailMessage.Id, mimeMessage, event_, gracefulCancellationToken);
                            }
                            else /* traditional message */
                            {
                                // Outside the forward case, the parsed MIME is serialized back to
                                // bytes and handed to Exchange unchanged as the message's MIME
                                // content.
                                using (var mailMessageMstream = new MemoryStream())
                                {
                                    mimeMessage.WriteTo(mailMessageMstream, gracefulCancellationToken);
                                    var mailMessageBytes = mailMessageMstream.ToArray();

                                    var exchangeMailMessage = new EmailMessage(exchangeService);
                                    // Encoding.UTF8.HeaderName supplies the character set name
                                    // that Exchange records for the MIME content.
                                    exchangeMailMessage.MimeContent = new Microsoft.Exchange.WebServices.Data.MimeContent(Encoding.UTF8.HeaderName, mailMessageBytes);

                                    // The account setting decides whether Exchange also stores a
                                    // copy in the server's Sent Items folder.
                                    if (CanAppendCopiesOfSentMails())
                                    {
                                        exchangeMailMessage.SendAndSaveCopy(WellKnownFolderName.SentItems, gracefulCancellationToken);
                                    }
                                    else
                                    {
                                        exchangeMailMessage.Send(gracefulCancellationToken);
                                    }
                                }
                            }
                        }

                        // Reached only when no exception was thrown, and it is the only place
                        // where a message counts as sent.
                        isDataSent = true;
                    }
                    catch (OperationCanceledException) when (gracefulCancellationToken.IsCancellationRequested)
                    {
                        // A user-requested cancellation must not mark the message as failed.
                        // Rethrowing ends the whole loop after the finally block has run.
                        shouldDeleteUserMessageOnUserRequestCancellation = true;
                        throw;
                    }
                    catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
                    {
                        // Only spooler-handled errors wrapping a WebException skip the failed list
                        // and report the activity here. Other spooler-handled errors are rethrown
                        // without an activity and are recorded as failed in the finally block.
                        if (ex.InnerException is not null && ex.InnerException is System.Net.WebException)
                        {
                            shouldDeleteUserMessageOnUserRequestCancellation = true;
                            logger.LogError($"SendOutboxMessagesCommand: {ex.Message}");
                            activityObserver.OnNext(new ActivityInfo(
                                Organizer.Core.Enums.Activity.MessageSendFailed,
                                Organizer.Core.Enums.ActivityType.Error,
                                ex.Message ?? "",
                                mailMessage.Id));
                        }
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Any other error is logged and reported, then swallowed so the remaining
                        // messages are still attempted. The finally block adds this message to the
                        // failed list because neither flag is set.
                        if (ex is ServiceResponseException serviceResponseException)
                        {
                            logger.LogServiceResponseException(serviceResponseException);
                            telemetry.SendServiceResponseException(serviceResponseException, nameof(Execute));
                        }
                        else
                        {
                            logger.LogError(ex);
                            telemetry.SendException(ex, false);
                        }

                        activityObserver.OnNext(new ActivityInfo(
                                Organizer.Core.Enums.Activity.MessageSendFailed,
                                Organizer.Core.Enums.ActivityType.Error,
                                ex.Message ?? "",
                                mailMessage.Id));
                    }
                    finally
                    {
                        // File.Exists returns false for the initial empty path, so nothing is
                        // deleted when WriteToFile itself failed.
                        if (System.IO.File.Exists(tempFilePath))
                        {
                            try
                            {
                                System.IO.File.Delete(tempFilePath);
                            }
                            catch
                            {
                                // NOOP; Ignore file deletion errors
                            }
                        }

                        // The summary is deleted and the sent event raised only when the summaries
                        // collection is a repository. Otherwise a sent message stays in the outbox
                        // without a notification.
                        if (mailAccountDbContext.MailMessageSummaries is IDataRepository<MailMessageSummary> mailMessageSummariesRepository)
                        {    
                            if (isDataSent is true)
                            {
                                mailMessageSummariesRepository.Delete(mailMessage);
                                messageSentObservable.OnNext(new MessageSentEventArgs(mailMessage.Id));
                            }
                        }

                        // A message is recorded as failed only when it was not sent and no case
                        // asked to keep it eligible for a retry.
                        if (!isDataSent && !shouldDeleteUserMessageOnUserRequestCancellation)
                        {
                            failedOutboxMessagesService.AddFailedOutboxMessageId(mailMessage.Id);
                        }
                    }
                }
            }
            else
            {
                logger.LogInfo("SendOutboxMessagesCommand: No messages to send.");
            }
        }

        /// <summary>
        /// The setting is read again on each call, so a change takes effect for the next message.
        /// </summary>
        private bool CanAppendCopiesOfSentMails() => accountSettingsService.GetValue<bool>(MailAccountSettingsDefinitions.CanAppendToSentFolder);

        /// <summary>
        /// Builds the forward from the event's ResponseMessage instead of the MIME. Only the
        /// subject and the recipient addresses come from the MIME, while the body is read from the
        /// stored copy of the message.
        /// </summary>
        private async Task SendAppointmentResponseMessageAsync(ulong messageId, MimeMessage mimeMessage, ResponseMessage responseMessage, CancellationToken cancellationToken)
        {
            responseMessage.Subject = mimeMessage.Subject;
            // Mailboxes also yields the mailboxes that are members of group addresses.
            foreach (var to in mimeMessage.To.Mailboxes)
            {
                responseMessage.ToRecipients.Add(to.Address);
            }
            foreach (var cc in mimeMessage.Cc.Mailboxes)
            {
                responseMessage.CcRecipients.Add(cc.Address);
            }
            foreach (var bcc in mimeMessage.Bcc.Mailboxes)
            {
                responseMessage.BccRecipients.Add(bcc.Address);
            }

            // The body part is taken from the message stored in the data service, not from the
            // parsed MIME message.
            var mailMessage = mailMessageDataService.GetWithAddressesAndBodies(messageId);
            var bodyPart = mailMessage.Body;

            using (var contentStream = await messagePartDataService.GetContentStream(bodyPart.Id))
            using (var reader = new System.IO.StreamReader(contentStream))
            {
                // The body is sent as HTML only for a text/html part; every other media type is
                // sent as plain text, with the whole content stream read into a string.
                responseMessage.Body = new MessageBody(bodyPart.ContentMediaType == "text" && bodyPart.ContentMediaSubType == "html" ? BodyType.HTML : BodyType.Text, reader.ReadToEnd());
            }

            // The same Sent Items setting applies here as for ordinary messages.
            if (CanAppendCopiesOfSentMails())
            {
                responseMessage.SendAndSaveCopy(WellKnownFolderName.SentItems, cancellationToken);
            }
            else
            {
                responseMessage.Send(cancellationToken);
            }
        }
    }
}
