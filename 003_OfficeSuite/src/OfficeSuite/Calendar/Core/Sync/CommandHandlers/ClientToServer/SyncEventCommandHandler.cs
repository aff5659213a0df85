/*
 * Turns a local event's sync flag into one server call: deletion, creation or update, each sent
 * through the command bus as its own command with the same execution context. When the server
 * answers with a forbidden response, the handler tries to recover before rethrowing. It checks
 * that the server can be reached, removes the local copy of the event and flags the event's folder
 * so it gets synchronized again. Failures during that recovery are either ignored or logged, and
 * never replace the original error.
 */
using System;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Base;
using OfficeSuite.Calendar.Core.Sync.Commands.Events;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Services.ServerToClient;
using OfficeSuite.Calendar.Core.Sync.Services.Options;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Common.Enums;
using System.Threading.Tasks;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Entities;
using OfficeSuite.Storage.Enums;
using OfficeSuite.Storage.Interfaces;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Core.Sync.Commands.Folders;
using OfficeSuite.Calendar.Core.Sync.ProtocolCommands;


namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.ClientToServer
{
    internal class SyncEventCommandHandler : CalDavCommandHandler<SyncEventCommand>
    {
        /// <summary>
        /// Used only on the forbidden-response path, to confirm the server is reachable before any
        /// local data is removed.
        /// </summary>
        private readonly IStatelessConnectionTester connectionTester;

        public SyncEventCommandHandler(
            IObserver<CalendarOperationStateChangedEventArgs> stateChangedObserver,
            IHttpRequestExecutor requestExecutor,
            IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory,
            ILogger logger,
            ICalendarAddressService addressService,
            IAccountSettingsService accountSettingsService,
            IObserver<CalendarOperationSuccessfullyExecutedEventArgs> calendarOperationSuccessfullyExecutedObserver,
            ICommandBus commandBus,
            IServerDatasetService datasetService,
            IDatasetProvider datasetProvider,
            IStatelessConnectionTester connectionTester)
            : base(
                  stateChangedObserver,
                  requestExecutor,
                  accountDbContextFactory,
                  logger,
                  addressService,
                  accountSettingsService,
                  calendarOperationSuccessfullyExecutedObserver,
                  datasetService,
                  datasetProvider)
        {
            CommandBus = commandBus;
            this.connectionTester = connectionTester;
        }

        protected ICommandBus CommandBus { get; }

        /// <summary>
        /// Both arguments are required and throw ArgumentNullException when null; the flag checks
        /// and their commands run only after both checks pass.
        /// </summary>
        public override async Task Execute(SyncEventCommand command, CommandExecutionContext context)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            try
            {
                // The checks run in a fixed order and stop at the first match, so REMOVE beats
                // CREATE and CREATE beats UPDATE. For example, a flag of CREATE|UPDATE sends only
                // a CreateEventCommand, and any combination that includes REMOVE only deletes.
                if (command.SyncFlag.HasFlag(SyncFlag.REMOVE))
                {
                    await CommandBus.Execute
                    <DeleteEventCommand,
                    CommandExecutionContext>(
                        new DeleteEventCommand(
                            command.EventProtocolId),
                            context);
                    return;
                }

                if (command.SyncFlag.HasFlag(SyncFlag.CREATE))
                {
                    await CommandBus.Execute<CreateEventCommand, CommandExecutionContext>(
                        new CreateEventCommand(command.EventProtocolId),
                        context);
                    return;
                }

                if (command.SyncFlag.HasFlag(SyncFlag.UPDATE))
                {
                    await CommandBus.Execute<UpdateEventCommand, CommandExecutionContext>(
                        new UpdateEventCommand(command.EventProtocolId),
                        context);
                    return;
                }

                // This exception is not a RequestForbiddenException, so the catch below lets it
                // pass straight to the caller.
                throw new InvalidOperationException($"Unsupported sync flag: {command.SyncFlag.ToString()}");
            }
            catch (RequestForbiddenException)
            {
                // Recovery only happens when a local dataset with the same protocol id exists;
                // otherwise the exception is simply rethrown.
                if (DatasetProvider.TryGetByUniqueIdentifier(command.EventProtocolId, out var dataset))
                {
                    try
                    {
                        // If the connection test throws, the two steps below are skipped, so local
                        // data is only removed once the server has answered.
                        await this.connectionTester.ConnectAsync(context.GracefulToken);
                        this.RemoveDataset(dataset);
                        // This runs after the removal and uses the folder id of the dataset that
                        // was just deleted.
                        this.MarkDatasetFolderForSynchronization(dataset.FolderId);
                    }
                    catch (ConnectionInterruptedException)
                    {
                        //the account didn't change
                        //just ignore the exception. The sync will happen on the next interval
                    }
                    catch (Exception exception)
                    {
                        this.Logger.Log($"{nameof(SyncEventCommandHandler)} failed with {nameof(RequestForbiddenException)}, however fault recovery failed too for event {command.EventProtocolId} with syncFlag {command.SyncFlag} with the following exception:");
                        this.Logger.LogException(exception);
                    }
                }

                // The original exception is rethrown even after a successful recovery, so the
                // caller still sees the command as failed.
                throw;
            }
        }

        private void RemoveDataset(EventDataset dataset)
        {
            // Deletes only the local dataset, with no email sent, and lets the delete raise its
            // event so listeners learn about the removal.
            this.DatasetService.Delete(dataset, new DeleteOptions
            {
                SendEmailOptions = SendEmailOptions.DontSend,
                RaiseEvent = true
            });
        }

        private void MarkDatasetFolderForSynchronization(int folderId)
        {
            // Opens a separate account context that is disposed when the block ends, so the folder
            // change is written independently of the event deletion.
            using (var context = this.ContextFactory.Create())
            {
                var folder = context.Folders.Get(folderId);

                // An unknown folder id returns null and is skipped without an error.
                if (folder != null)
                {
                    folder.SyncStatus = SyncStatus.Grouped;
                    context.Folders.Update(folder);
                }
            }
        }
    }
}
