/*
 * Moves calendar folders that have no RemoteId onto the server account, then runs a
 * client-to-server sync. Execute collects every non-root folder without a RemoteId and handles
 * each one in turn. If one fails, it logs the error and goes on to the next. For each folder it
 * first looks for a matching server folder. If one exists, the events not already there are moved
 * into it and the local folder is deleted, all in one transaction. Otherwise the folder is put
 * under the root and a create-calendar command is sent. If it still lacks a RemoteId afterwards,
 * its events go to the default server folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Core.Sync.Commands.Calendars;
using OfficeSuite.Calendar.Core.Sync.Services.ClientToServer;
using OfficeSuite.Calendar.Core.Sync.Services.ServerToClient;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Storage.Interfaces;
using OfficeSuite.Calendar.Storage.Events;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Calendars
{
    internal class MigrateLocalAccountCalendarsCommandHandler : CalendarCommandHandler<MigrateLocalAccountCalendarsCommand>
    {
        private readonly ICommandBus commandBus;
        private readonly IClientDatasetService clientDatasetService;
        private readonly IFolderDataService folderDataService;

        public MigrateLocalAccountCalendarsCommandHandler(IObserver<CalendarOperationStateChangedEventArgs> stateChangedObserver, 
                    IHttpRequestExecutor requestExecutor, IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory, 
                    ILogger logger, ICalendarAddressService addressService, IServerDatasetService datasetService, IClientDatasetService clientDatasetService, 
                    IDatasetProvider datasetProvider, ICommandBus commandBus, IAccountSettingsService accountSettingsService, 
                    IUniqueIdentifierService uniqueIdentifierService,
                    IFolderDataService folderDataService, 
                    IObserver<CalendarOperationSuccessfullyExecutedEventArgs> calendarOperationSuccessfullyExecutedObserver,
                    IObserver<EventDatasetArgs> eventsObserver)
                : base(stateChangedObserver, requestExecutor, accountDbContextFactory, 
                    logger, addressService, accountSettingsService, calendarOperationSuccessfullyExecutedObserver, datasetService, datasetProvider, uniqueIdentifierService)
        {
            this.commandBus = commandBus;
            this.clientDatasetService = clientDatasetService;
            this.folderDataService = folderDataService;
            EventsObserver = eventsObserver;
        }
        
        /// <summary>
        /// Gets one Update notification for each event moved by
        /// MoveUniqueUnsychronizedCalendarEventsInSynchronizedFolder.
        /// </summary>
        protected IObserver<EventDatasetArgs> EventsObserver { get; }
        
        
        /// <summary>
        /// Moves events into the target folder and deletes the source folder, using one context and
        /// one transaction. The updates and the delete are committed together at the end, so an
        /// exception before Commit leaves nothing committed by this method.
        /// </summary>
        private void MoveUniqueUnsychronizedCalendarEventsInSynchronizedFolder(Folder unsychronizedFolder, Folder synchronizedFolder)
        {
            using var accountContext = ContextFactory.Create();
            using var dbTransaction = accountContext.BeginTransaction();

            // Both folders' events are loaded into lists first, so the duplicate check below works
            // in memory against a fixed snapshot.
            var unsynchronizedCalendarEvents = accountContext.Events.Where(e => e.FolderId == unsychronizedFolder.Id).ToList();
            var synchronizedCalendarEvents = accountContext.Events.Where(e => e.FolderId == synchronizedFolder.Id).ToList();

            // An event moves only if the target folder has no event with the same
            // ComponentIdentifier. For example, if the source holds A and B and the target holds
            // B, only A is moved and B is left as it was.
            foreach (var uce in unsynchronizedCalendarEvents.ToList().Where(uce => !synchronizedCalendarEvents.Any(sce => sce.ComponentIdentifier == uce.ComponentIdentifier)))
            {
                var uniqueIdentifier = uce.UniqueIdentifier;
                var folderId = uce.FolderId;

                // The notification dataset is built before FolderId, UniqueIdentifier and SyncFlag
                // are changed below.
                var datasetForEvent = new EventDataset(new List<CalendarEvent> { uce }).Clone();

                Logger.Log(LogType.Info,
                    $"Moving event {uce.UniqueIdentifier} from folder {uce.FolderId} to folder {synchronizedFolder.Id} (RemoteId {synchronizedFolder.RemoteId})");

                uce.FolderId = synchronizedFolder.Id;

                // The unique identifier is generated from the component identifier and the new
                // folder, so it must be set after the folder changes. The event is also marked
                // SyncFlag.Local.
                var newUniqueIdentifier = UniqueIdentifierService.GenerateUniqueIdentifier(uce.ComponentIdentifier, synchronizedFolder);
                uce.UniqueIdentifier = newUniqueIdentifier;
                uce.SyncFlag = SyncFlag.Local;

                Logger.Log(LogType.Info, $"The new unique identifier of the event is {newUniqueIdentifier}");

                accountContext.Events.Update(uce);

                EventsObserver.OnNext(new EventDatasetArgs
                {
                    Type = DatasetArgsType.Update,
                    Dataset = datasetForEvent
                });
            }

            // The source folder is deleted whether or not any event was moved, including when
            // every event was a duplicate.
            Logger.Log(LogType.Info, $"Deleting folder {unsychronizedFolder.Id}");
            accountContext.Folders.Delete(unsychronizedFolder);

            // Commit happens only after all updates and the delete have been queued in this
            // transaction.
            dbTransaction.Commit();
        }

        /// <summary>
        /// Returns the server folder that received the events, or null when the created folder can
        /// no longer be found, or when the creation fails and there is no default folder (the
        /// folder and its events are then left in place).
        /// </summary>
        private async Task<Folder> GetSynchronizedFolder(Folder unsynchronizedFolder, Folder rootFolder, CommandExecutionContext context)
        {
            // A non-null result means a server folder already fits, and the method goes straight
            // to the move at the end.
            Folder synchronizedFolder = GetSynchronizedFolderSimiliarToUnSynchronizedFolder(unsynchronizedFolder);

            if (synchronizedFolder == null)
            {
                Logger.Log(LogType.Info, "Creating folder with name " + unsynchronizedFolder?.Name + " on the server");

                using (var context1 = ContextFactory.Create())
                {
                    // Puts the folder under the root and marks it non-local before asking the
                    // server to create it. A null rootFolder throws here, and Execute catches and
                    // logs that.
                    unsynchronizedFolder.ParentFolderId = rootFolder.Id;
                    unsynchronizedFolder.Local = false;

                    context1.Folders.Update(unsynchronizedFolder);
                }

                // Creation errors are swallowed, so the re-read below decides the outcome from the
                // stored RemoteId.
                try
                {
                    await commandBus.Execute(new CreateCalendarCommand(unsynchronizedFolder.Id, true, false),
                        context);
                }
                catch
                {
                    Logger.Log(LogType.Info, "Failed to migrate folder " + unsynchronizedFolder.Name + " to server.");
                }

                using (var context2 = ContextFactory.CreateReadOnly())
                {
                    // Re-reads the folder. If the create command gave it a RemoteId, it is
                    // returned as is and its events stay in it.
                    synchronizedFolder = context2.Folders.Where(f => f.Id == unsynchronizedFolder.Id).FirstOrDefault();

                    if (synchronizedFolder != null)
                        if (synchronizedFolder?.RemoteId == null)
                        {
                            // Fallback when creation left no RemoteId: the events are sent to the
                            // default folder among the non-local folders that have a RemoteId.
                            var allFoldersInRoot = context2.Folders.Where(f => f.Local == false && f.RemoteId != null).ToList();

                            if (folderDataService.GetDefaultFolder(allFoldersInRoot) is Folder defaultFolder)
                            {
                                // If the folder didn't migrate successfully, then move the events to a different folder.
                                synchronizedFolder = defaultFolder;
                            }
                            else
                            {
                                return null;
                            }
                            Logger.Log(LogType.Info, "Moving events from folder " + unsynchronizedFolder.Name +
                                                                " to default server folder " + synchronizedFolder.Name + ".");

                            MoveUniqueUnsychronizedCalendarEventsInSynchronizedFolder(unsynchronizedFolder, synchronizedFolder);
                        }
                }

                return synchronizedFolder;
            }

            Logger.Log(LogType.Info, "Moving events from folder " + unsynchronizedFolder.Name + " to default server folder " + synchronizedFolder.Name + ".");

            MoveUniqueUnsychronizedCalendarEventsInSynchronizedFolder(unsynchronizedFolder, synchronizedFolder);

            return synchronizedFolder;
        }


        /// <summary>
        /// Local folders map to the default server folder. Other folders map to the first folder
        /// with the same Name and a RemoteId. If nothing matches, null is returned and the create
        /// path runs.
        /// </summary>
        private Folder GetSynchronizedFolderSimiliarToUnSynchronizedFolder(Folder unsynchronizedFolder)
        {
            Folder similarFolder = null;

            using var accountContext = ContextFactory.CreateReadOnly();

            if (unsynchronizedFolder.Local)
            {
                var allFoldersInRoot = accountContext.Folders.Where(f => f.Local == false && f.RemoteId != null).ToList();

                similarFolder = folderDataService.GetDefaultFolder(allFoldersInRoot);
            }
            else
            {
                similarFolder = accountContext.Folders.Where(f =>
                    f.Name == unsynchronizedFolder.Name && f.RemoteId != null).FirstOrDefault();
            }

            return similarFolder;
        }

        private List<Folder> GetUnsynchronizedFolders(out Folder rootFolder)
        {
            using var accountContext = ContextFactory.CreateReadOnly();

            // The root is the first folder with no parent. New server calendars are placed under
            // it.
            rootFolder = accountContext.Folders.Where(f => f.ParentFolderId == null).FirstOrDefault();

            var rootFolderId = rootFolder?.Id;

            // Excludes the root itself, so only its non-synchronized subfolders are migrated.
            return accountContext.Folders.Where(f => f.RemoteId == null && f.Id != rootFolderId).ToList();
        }

        public override async Task Execute(MigrateLocalAccountCalendarsCommand command, CommandExecutionContext context)
        {
            Logger.Log(LogType.Info, "Importing calendar events from local account");

            var unsynchronizedFolders = GetUnsynchronizedFolders(out var rootFolder);

            Logger.Log(LogType.Info, $"Found {unsynchronizedFolders.Count} folder to migrate");

            // Each folder gets its own try block, so one failure does not stop the rest.
            foreach (var unsychronizedFolder in unsynchronizedFolders)
            {
                Logger.Log(LogType.Info, "Migrating folder " + unsychronizedFolder?.Name + " from local account");
                try
                {
                    var synchronizedFolder = await GetSynchronizedFolder(unsychronizedFolder, rootFolder, context);
                    if (synchronizedFolder is not null)
                    {
                        Logger.Log(LogType.Info, "Migrating folder " + synchronizedFolder?.Name + " finished successfully.");
                    }
                    else
                    {
                        Logger.Log(LogType.Info,
                            "Migrating folder " + synchronizedFolder?.Name + " finished without success.");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(LogType.Error, "Importing calendar events from folder " + unsychronizedFolder.Name + " failed");
                    Logger.LogException(ex);
                }
            }

            // Runs after every folder has been tried, even if some failed.
            await commandBus.Execute(new SyncClientToServerCommand(), context);
        }
    }
}
