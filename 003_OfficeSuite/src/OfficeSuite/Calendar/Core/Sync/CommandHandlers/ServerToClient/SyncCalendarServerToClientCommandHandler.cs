/*
 * Pulls one calendar folder's events from a CalDAV server into the local database. Execute reads
 * the server address from account settings and passes it, with the command's folder id, to
 * SyncCalendarEvents. That method loads the folder and fetches each server event's URI and ETag.
 * It compares them with local events grouped by unique identifier, deletes local events the server
 * no longer has, and downloads new or changed ones in batches of 100. Each downloaded event that
 * parses is inserted or updated, reported to the completion observer, and the folder is then set
 * back to idle.
 */
using Ical.Net.CalendarComponents;
using Ical.Net.Proxies;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Base;
using OfficeSuite.Calendar.Core.Sync.Commands.ServerToClient;
using OfficeSuite.Calendar.Core.Sync.Services.Options;
using OfficeSuite.Calendar.Core.Sync.Services.ServerToClient;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Protocols.Http.Dav.Communication.Report;
using OfficeSuite.Protocols.Http.Dav.Data;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Enums;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.ServerToClient
{

    /// <summary>
    /// Uses CalDAV sync to synchronize from the server to client.
    /// </summary>
    internal class SyncCalendarServerToClientCommandHandler
        : CalDavCommandHandler<SyncCalendarServerToClientCommand>
    {
        /// <summary>
        /// Parses the raw iCalendar text of each server response item into a calendar whose Events
        /// are converted below.
        /// </summary>
        private readonly ICalendarLoader calendarLoader;
        /// <summary>
        /// Builds one dataset from a resource's parsed events, its ETag, its URI and the local
        /// folder id, for DatasetService to insert or update.
        /// </summary>
        private readonly IEventDatasetAdapterFactory eventDatasetAdapterFactory;

        /// <summary>
        /// Gets the observer for events synchronization.
        /// </summary>
        protected IObserver<EventSynchronizationCompletedEventArgs> EventSynchronizationCompleted { get; }
        
        /// <summary>
        /// Gets the command bus.
        /// </summary>
        protected ICommandBus CommandBus { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncCalendarServerToClientCommandHandler"/> class.
        /// </summary>
        /// <param name="stateChangedObserver">The event manager.</param>
        /// <param name="requestExecutor">The request executor.</param>
        /// <param name="accountDbContextFactory">The account database context factory.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="accountSettingsService">The account settings.</param>
        /// <param name="calendarOperationSuccessfullyExecutedObserver">The observer for calendar operation successful execution.</param>
        /// <param name="eventSynchronizationCompletedObserver">The event synchronization completed observer.</param>
        /// <param name="addressService">The address service.</param>
        /// <param name="commandBus">The command bus.</param>
        public SyncCalendarServerToClientCommandHandler(
            IObserver<CalendarOperationStateChangedEventArgs> stateChangedObserver,
            IHttpRequestExecutor requestExecutor,
            IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory,
            ILogger logger, 
            IAccountSettingsService accountSettingsService, 
            IObserver<CalendarOperationSuccessfullyExecutedEventArgs> calendarOperationSuccessfullyExecutedObserver,
            IObserver<EventSynchronizationCompletedEventArgs> eventSynchronizationCompletedObserver,
            ICalendarAddressService addressService,
            ICommandBus commandBus,
            IServerDatasetService datasetService,
            IDatasetProvider datasetProvider,
            ICalendarLoader calendarLoader,
            IEventDatasetAdapterFactory eventDatasetAdapterFactory)
            : base(stateChangedObserver, requestExecutor, accountDbContextFactory, logger, addressService, accountSettingsService, calendarOperationSuccessfullyExecutedObserver, datasetService, datasetProvider)
        {
            CommandBus = commandBus;
            this.calendarLoader = calendarLoader;
            this.eventDatasetAdapterFactory = eventDatasetAdapterFactory;
            EventSynchronizationCompleted = eventSynchronizationCompletedObserver;
        }
        
        /// <summary>
        /// Runs in three phases: deletes locally stored events missing on the server, then fetches
        /// and stores new or changed ones, then resets the folder status. Network errors and
        /// cancellation escape to the caller; per-item parsing or storage errors do not.
        /// </summary>
        private async Task SyncCalendarEvents(SyncCalendarServerToClientCommand command, Uri baseUri, CancellationToken cancellationToken)
        {
            var calendarFolder = default(Storage.Entities.Folder);

            // scope for context disposal
            {
                // The context is disposed as soon as the folder is read, so no database context
                // stays open during the network request that follows.
                using var dbContext = ContextFactory.Create();

                // FirstOrDefault yields null for an unknown folder id, which the check below turns
                // into an early return.
                calendarFolder = dbContext.Folders.Where(f => f.Id == command.FolderId).FirstOrDefault();
            }

            // no need to do anything if the folder is not set
            if (calendarFolder == null || calendarFolder.ParentFolderId == null)
            {
                // Unknown folders and folders without a parent end here, before any request, and
                // their sync status is left unchanged.
                return;
            }

            Logger.Log(LogType.Information, $"Synchronizing events in folder {calendarFolder.Name} with Id {calendarFolder.Id} and RemoteId {calendarFolder.RemoteId}. Request base uri: {baseUri}");

            // The metadata request returns only URI and ETag per event. Resolving RemoteId against
            // baseUri gives the folder's collection address. Keying by URI lets lookups against
            // local unique identifiers work, and ToDictionary throws if the server lists the same
            // URI twice.
            var serverEvents = (await RequestExecutor
                .ExecuteAsync(new CalendarEventsMetadataRequest(new Uri(baseUri, calendarFolder.RemoteId)), cancellationToken)
                .ConfigureAwait(false))
                .ToDictionary(e => e.Uri);

            // Maps each unique identifier to all local rows that carry it, since several rows can
            // share one identifier.
            var dbEvents = default(Dictionary<string, List<Storage.Entities.CalendarEventLight>>);

            // scope for context disposal
            {
                using (var context = ContextFactory.Create())
                {
                    // Rows flagged DeletedFromClient are left out, so they count as absent locally
                    // in both the delete list and the fetch comparison below.
                    var dbQuery = context.EventsLight.Where(e => e.FolderId == calendarFolder.Id
                        && e.SyncFlag.HasFlag(SyncFlag.DeletedFromClient) == false);

                    // The rows are materialized before grouping. For example, rows with
                    // identifiers A, A, B become {A: two rows, B: one row}.
                    dbEvents = dbQuery
                        .ToList()
                        .GroupBy(e => e.UniqueIdentifier)
                        .ToDictionary(g => g.Key, g => g.ToList());
                }
            }

            //  if the folder has a remote id we should delete events that are removed from the server
            if (calendarFolder.RemoteId != null)
            {
                // get all events that are in database but are no longer in server to delete them from database
                var toDelete = dbEvents
                    .Where(e => serverEvents.ContainsKey(e.Key) == false)
                    .Select(e => e.Key)
                    .Distinct()
                    .ToList();

                // The identifiers to delete are resolved to full datasets through the provider,
                // and each is deleted without sending email but with an event raised.
                using var deleteEnumerator = DatasetProvider.GetByUniqueIdentifiers(toDelete).GetEnumerator();

                while (deleteEnumerator.MoveNext())
                {
                    var ds = deleteEnumerator.Current;

                    // delete event from database
                    Logger.Log(LogType.Information, "Deleting event with Unique Identifier: " + ds.UniqueIdentifier);
                    // The identifier logged above comes from the dataset itself, so a local
                    // identifier the provider cannot resolve is simply not deleted.
                    DatasetService.Delete(ds, new DeleteOptions
                    {
                        SendEmailOptions = SendEmailOptions.DontSend,
                        RaiseEvent = true
                    });

                }
            }

            //  also we should request those events that are new to server(does not exist in database) 
            //  or are updated(ETag does not match) from the server
            var eventsToRequest = serverEvents
                .Where(c => dbEvents.TryGetValue(c.Key, out var data) == false || data.Any(e => e.VersionIdentifier != c.Value.ETag))
                .Select(c => c.Value.Uri)
                .ToList();

            // An event is fetched when its URI has no local rows or when any local row's
            // VersionIdentifier differs from the server ETag. For example, rows with versions "1"
            // and "1" against server ETag "2" trigger a fetch.
            if (eventsToRequest.Any())
            {
                // Cancellation is checked before starting the batched downloads, so a cancel
                // during the delete phase stops here.
                cancellationToken.ThrowIfCancellationRequested();

                // get full data for those that are updated or are new

                // split events into batches with 100 events each as asumption that not all folders 
                // on server allow requesting more calendar data at a time

                await new Batch(100, eventsToRequest.Count).ExecuteBatchAsync(async (startIndex, batchSize) =>
                   {
                       // Batch supplies each batch's start index and size; Skip and Take pick that
                       // slice of the URI list.
                       var batch = eventsToRequest.Skip(startIndex).Take(batchSize);

                       // Batch numbers are derived from the fixed size of 100. For 250 events,
                       // startIndex 200 prints 3/3, because (250 + 99) / 100 = 3.
                       Logger.Log(LogType.Information, $"Synchronizing batch of events: {(startIndex / 100) + 1}/{(eventsToRequest.Count + 99) / 100}");

                       var response = await RequestExecutor.ExecuteAsync(
                           new CalendarEventsDataRequest(new Uri(baseUri, calendarFolder.RemoteId), batch), cancellationToken)
                           .ConfigureAwait(false);

                       // Items returned without calendar data are skipped silently, with no
                       // insert, update or notification.
                       foreach (var item in response.Where(e => e.EventData != null))
                       {
                           try
                           {
                               // A null result or a calendar with no events is skipped through the
                               // null-conditional check below.
                               var ical = calendarLoader.LoadCalendar(item.EventData);
                               var calendarEvents = ical?.Events;
                               if (calendarEvents != null && calendarEvents.Any())
                               {

                                   // All events of one server resource go into a single dataset,
                                   // so a resource holding several VEVENTs is stored as one unit.
                                   var dataset = eventDatasetAdapterFactory.CreateAdapter(
                                       calendarEvents,
                                       item.ETag,
                                       item.Uri,
                                       calendarFolder.Id);

                                   // A URI already present locally takes the update path;
                                   // otherwise the dataset is inserted.
                                   if (dbEvents.TryGetValue(item.Uri, out var dbData))
                                   {
                                       // The current local dataset is reloaded by identifier. If
                                       // none is found, nothing is updated, but the notification
                                       // below still fires.
                                       var ds = DatasetProvider.GetByUniqueIdentifier(item.Uri);

                                       if (ds != null && ds.Any())
                                       {
                                           // update
                                           DatasetService.UpdateIfUnchanged(ds, dataset, new UpdateOptions
                                           {
                                               SendEmailOptions = SendEmailOptions.DontSend,
                                               CalculateReminders = true
                                           });
                                       }
                                   }
                                   else
                                   {
                                       // insert
                                       DatasetService.Insert(dataset, new InsertOptions
                                       {
                                           SendEmailOptions = SendEmailOptions.DontSend,
                                           CalculateReminders = true,
                                           RaiseEvent = true
                                       });
                                   }


                                   // Sent after both the insert and update paths, using the UTC
                                   // time at which this item finished.
                                   EventSynchronizationCompleted.OnNext(new EventSynchronizationCompletedEventArgs
                                   {
                                       SyncDate = DateTime.UtcNow,
                                       UniqueIdentifier = dataset.UniqueIdentifier
                                   });
                               }
                           }
                           catch (OperationCanceledException)
                           {
                               // Cancellation is rethrown so the whole sync stops instead of being
                               // logged as an item failure.
                               throw;
                           }
                           catch (ConnectionInterruptedException)
                           {
                               // A lost connection also aborts the sync, because the remaining
                               // items in the batch would fail as well.
                               throw;
                           }
                           catch (Exception ex)
                           {
                               // Any other error, such as unparsable calendar data, is logged and
                               // the loop continues with the next item.
                               Logger.LogException(ex);
                           }

                           // Checked after every item, so a cancel takes effect between items
                           // rather than only between batches.
                           cancellationToken.ThrowIfCancellationRequested();
                       }

                       Logger.Log(LogType.Information, $"Batch synchronized");
                   });
            }

            // Reached only when no exception escaped, so a failed or cancelled sync leaves the
            // folder's previous status in place.
            calendarFolder.SyncStatus = SyncStatus.Idle;
            // The folder was loaded through a context that is already disposed, so Update attaches
            // it to a fresh context.
            using (var context = ContextFactory.Create())
            {
                // update folder
                context.Folders.Update(calendarFolder);
            }

        }

        /// <inheritdoc />
        public override Task Execute(SyncCalendarServerToClientCommand command, CommandExecutionContext context)
        {

            // The stored address must be an absolute URI; the Uri constructor throws if it is
            // missing or malformed.
            var baseUri = new Uri(AccountSettings.GetValue<string>(CalendarAccountSettingsDefinitions.CalendarServerAddress));

            // The graceful token is used, so cancellation stops the sync only at the checkpoints
            // inside SyncCalendarEvents and inside the requests.
            return SyncCalendarEvents(command, baseUri, context.GracefulToken);
        }
    }
}
