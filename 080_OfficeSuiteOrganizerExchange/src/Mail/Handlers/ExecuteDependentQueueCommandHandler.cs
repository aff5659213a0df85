/*
 * Drains the pending mail operation queue one entry at a time, sending each entry to the command
 * bus as a command chosen by its operation type, with the same context and tokens. An entry is
 * removed once its command has run, including when it failed with a service-response or general
 * error that was logged and reported to telemetry. I/O, socket, cancellation and spooler-handled
 * exceptions are rethrown and leave the entry in the queue for a later run. When the loop ends
 * without cancellation, ResetMessageFolderIdsToRemote runs, and it only changes message summaries
 * if the operations table holds no rows at all.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Enums;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Helpers;
using OfficeSuite.Organizer.Exchange.Extensions;
using Microsoft.Exchange.WebServices.Data;
using QuareFen.Telemetry;
using LoggerExtensions = OfficeSuite.Organizer.Exchange.Extensions.LoggerExtensions;
using ServiceExceptionHelper = OfficeSuite.Organizer.Exchange.Helpers.ServiceExceptionHelper;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

internal class ExecuteDependentQueueCommandHandler(
    IObserver<ActivityInfo> activityObserver,
    ILogger logger,
    IMailOperations mailOperationQueue,
    IMailAccountDbContext mailAccountDbContext,
    ICommandBus commandBus,
    ITelemetry telemetry)
    : ICommandHandler<ExecuteDependentQueueCommand, ExchangeCommandExecutionContext>
{
    public async Task Execute(ExecuteDependentQueueCommand command, ExchangeCommandExecutionContext context,
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        MailOperation? mailOperation;
        while (!gracefulCancellationToken.IsCancellationRequested &&
               !shutdownCancellationToken.IsCancellationRequested)
        {
            // Peek does not take the entry off the queue. The finally block removes it, and that
            // removal is what moves the loop on to the next entry.
            mailOperation = mailOperationQueue.Peek();
            if (mailOperation == null)
            {
                break;
            }

            // Set only on paths that rethrow, so the finally block keeps those entries queued.
            // Removing them would lose an operation that was interrupted by a connection problem
            // or by cancellation.
            var issueOccurred = false;

            try
            {
                switch (mailOperation.OperationType)
                {
                    case OperationTypes.MessageCopy:
                        await commandBus.Execute(new CopyMessageCommand(mailOperation), context,
                            gracefulCancellationToken, shutdownCancellationToken);
                        break;
                    case OperationTypes.FolderCreate:
                        await commandBus.Execute(new CreateFolderCommand(mailOperation), context,
                            gracefulCancellationToken, shutdownCancellationToken);
                        break;
                    case OperationTypes.FolderDelete:
                        await commandBus.Execute(new DeleteFolderCommand(mailOperation), context,
                            gracefulCancellationToken, shutdownCancellationToken);
                        break;
                    case OperationTypes.FolderRenameMove:
                        await commandBus.Execute(new RenameOrMoveFolderCommand(mailOperation), context,
                            gracefulCancellationToken, shutdownCancellationToken);
                        break;
                    case OperationTypes.MessageMove:
                        await commandBus.Execute(new MoveMessageCommand(mailOperation), context,
                            gracefulCancellationToken, shutdownCancellationToken);
                        break;
                    // Operation types with no handler here are still removed from
                    // the queue, so they are never retried by this loop.
                    default:
                        break;
                }
            }
            catch (Exception e) when (e is System.IO.IOException or System.Net.Sockets.SocketException)
            {
                issueOccurred = true;
                logger.LogError(e);
                activityObserver.OnNext(new ActivityInfo(Activity.CommandException,
                    ActivityType.Error, e.Message));
                throw;
            }
            catch (OperationCanceledException)
            {
                issueOccurred = true;
                throw;
            }
            catch (Exception exception) when (ServiceExceptionHelper.IsSpoolerHandledException(exception))
            {
                issueOccurred = true;
                throw;
            }
            catch(ServiceResponseException serviceResponseException)
            {
                logger.LogServiceResponseException(serviceResponseException);
                telemetry.SendServiceResponseException(serviceResponseException);
            }
            catch (Exception exception)
            {
                logger.LogError(exception);
                telemetry.SendException(exception);
            }
            finally
            {
                if (!issueOccurred)
                {
                    mailOperationQueue.Remove(mailOperation);
                }
            }
        }

        // Skipped after cancellation, because queued operations may still be waiting and the
        // summaries must not be reset under them.
        if (!gracefulCancellationToken.IsCancellationRequested && !shutdownCancellationToken.IsCancellationRequested)
        {
            ResetMessageFolderIdsToRemote();
        }
    }

    private void ResetMessageFolderIdsToRemote()
    {
        // The emptiness check and both updates share one transaction. If any operation row exists,
        // the method returns early without committing, so the summaries are left untouched.
        using var transaction = mailAccountDbContext.BeginTransaction();
        // Loads the rows, orders them and takes the first only to learn whether the table is
        // empty. The actual row is not used.
        var remainingOperations = mailAccountDbContext.MailOperations
            .AsEnumerable()
            .ToList()
            .OrderBy(op => op.Id)
            .FirstOrDefault();
        if (remainingOperations != null)
        {
            return;
        }

        // Both summary updates are committed together, and only when no operations remain.
        mailAccountDbContext.MailMessageSummaries.ResetMessageFolderIdsToRemote();
        mailAccountDbContext.MailMessageSummaries.DeleteCopiedMessagesWithoutUniqueId();
        transaction.Commit();
    }
}
