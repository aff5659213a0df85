/*
 * Pulls the events of one CalDAV calendar folder from the server into the local account database.
 * Synchronize resolves the server base address and the folder, then SyncCalendarEvents fetches
 * each event's URI and ETag, deletes local datasets whose remote id the server no longer lists,
 * and downloads in batches the events that are new or whose stored version differs. Each
 * downloaded resource is parsed, adapted into a dataset, inserted or passed to UpdateIfUnchanged,
 * and announced through an observer. A forbidden response leads to a connection test, and if that
 * succeeds the local folder is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ical.Net;
using Ical.Net.Proxies;
using QuareFen.Core.Contracts;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ServerToClient;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Protocols.Http.Dav.Communication.Report;
using OfficeSuite.Protocols.Http.Dav.Data;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Storage.Enums;
using SyncFlag = OfficeSuite.Organizer.Common.Enums.SyncFlag;
using IStatelessConnectionTester = OfficeSuite.Organizer.Core.ServiceInterfaces.IStatelessConnectionTester;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Folders
{
    internal class CalDavFolderServerToClientSynchronizer : IFolderServerToClientSynchronizer
    {
        private readonly IHttpRequestExecutor requestExecutor;
        private readonly ICalendarAccountDbContext dbContext;
        private readonly ILogger logger;
        /// <summary>
        /// Gets one notification per resource that parsed to at least one event, whether it took
        /// the insert path or the update path.
        /// </summary>
        private readonly IObserver<EventSynchronizationCompletedEventArgs> eventSynchronizationCompleted;
        private readonly IServerDatasetService datasetService;
        private readonly IDatasetProvider datasetProvider;
        private readonly ICalendarLoader calendarLoader;
        private readonly IEventDatasetAdapterFactory eventDatasetAdapterFactory;
        private readonly IAccountSettingsService accountSettings;
        private readonly IStatelessConnectionTester connectionTester;

        public CalDavFolderServerToClientSynchronizer(IHttpRequestExecutor requestExecutor, ICalendarAccountDbContext dbContext, 
            ILogger logger, IObserver<EventSynchronizationCompletedEventArgs> eventSynchronizationCompleted, 
            IServerDatasetService datasetService, 
            IDatasetProvider datasetProvider, ICalendarLoader calendarLoader, IEventDatasetAdapterFactory eventDatasetAdapterFactory, 
            IAccountSettingsService accountSettings, IStatelessConnectionTester connectionTester)
        {
            this.requestExecutor = requestExecutor;
            this.dbContext = dbContext;
            this.logger = logger;
            this.eventSynchronizationCompleted = eventSynchronizationCompleted;
            this.datasetService = datasetService;
            this.datasetProvider = datasetProvider;
            this.calendarLoader = calendarLoader;
            this.eventDatasetAdapterFactory = eventDatasetAdapterFactory;
            this.accountSettings = accountSettings;
            this.connectionTester = connectionTester;
        }

        /// <summary>
        /// Does nothing when the folder id is not in the database. The Uri constructor throws if
        /// the stored server address is null or not an absolute URI.
        /// </summary>
        public async Task Synchronize(ulong folderId, CancellationToken cancellationToken)
        {
            Uri baseUri = new Uri(accountSettings.GetValue<string>(CalendarAccountSettingsDefinitions.CalendarServerAddress));

            Folder? calendarFolder = dbContext.Folders.Find(folderId);

            if (calendarFolder != null)
            {
                try
                {
                    await SyncCalendarEvents(calendarFolder, baseUri, cancellationToken);
                }
                catch (RequestForbiddenException) // For some reason CalDav doesn't have any more specific exceptions for this type of exceptions
                {
                    // The folder is deleted only if ConnectAsync succeeds, so a forbidden answer
                    // during a network drop does not remove the folder. The interruption is
                    // swallowed and any other failure is logged. The original
                    // RequestForbiddenException is never rethrown.
                    try
                    {
                        // Kick unavailable folder
                        await connectionTester.ConnectAsync(cancellationToken);
                        dbContext.Folders.Delete(calendarFolder);
                    }
                    catch (ConnectionInterruptedException) { }
                    catch (Exception ex)
                    {
                        logger.LogError($"{nameof(CalDavFolderServerToClientSynchronizer)} failed with {nameof(RequestForbiddenException)}, " +
                            $"however fault recovery failed too for folder {calendarFolder.Id} with name {calendarFolder.Name} with the following exception:", ex);
                    }
                }
            }
        }

        private async Task SyncCalendarEvents(Folder calendarFolder, Uri baseUri, CancellationToken cancellationToken)
        {
            // Folders without a parent are skipped entirely, so their SyncStatus is left
            // unchanged.
            if (calendarFolder is not null && calendarFolder.ParentFolderId is not null)
            {
                logger.LogInfo($"Synchronizing events in folder {calendarFolder.Name} with Id {calendarFolder.Id} and RemoteId {calendarFolder.RemoteId}. Request base uri: {baseUri}");

                // The first request returns only metadata for the collection. Its address is
                // RemoteId resolved against baseUri, so a rooted RemoteId replaces the base path.
                IEnumerable<CalendarEventMetadata> serverEventsMetadata = await requestExecutor.ExecuteAsync(
                    new CalendarEventsMetadataRequest(new Uri(baseUri, calendarFolder.RemoteId)),
                    cancellationToken);

                // Keyed by URI. If the server lists the same URI twice, ToDictionary throws and
                // the sync stops.
                Dictionary<string, CalendarEventMetadata> serverEvents = serverEventsMetadata.ToDictionary(e => e.Uri);

                // Rows flagged Deleted are left out. Several local rows can share one RemoteId, so
                // they are grouped and each key maps to all of its rows.
                var eventsGroupedByRemoteId =
                    dbContext.Events.GetByFolderIdAndNotSyncFlag(calendarFolder.Id, SyncFlag.Deleted)
                    .GroupBy(e => e.RemoteId)
                    .ToList();

                Dictionary<string, List<CalendarEvent>> dbEvents = eventsGroupedByRemoteId
                    .ToDictionary(x => x.Key, x => x.ToList());

                if (calendarFolder.RemoteId != null)
                {
                    // These are remote ids held locally but absent on the server. Example: local
                    // {a, b} and server {b, c} give [a].
                    var missingEvents = dbEvents.Where(e => !serverEvents.ContainsKey(e.Key)).Select(e => e.Key).Distinct().ToList();

                    foreach (var dataset in datasetProvider.GetByRemoteIds(missingEvents))
                    {
                        logger.LogInfo($"Deleting dataset {dataset?.FirstOrDefault()?.Summary} with Component Identifier: {dataset.ComponentIdentifier} in folder: {dataset.FolderId}");

                        // Deletes locally only, sends no email, and raises an event.
                        datasetService.Delete(dataset, new DeleteOptions()
                        {
                            SendEmailOptions = SendEmailOptions.DontSend,
                            RaiseEvent = true,
                        });
                    }
                }

                // A URI is fetched when it has no local group, or when any row in its group has a
                // RemoteVersionId different from the server ETag. Example: server b with ETag 2,
                // local b with version 1, and server c unknown locally means both b and c are
                // requested.
                List<string> eventsToRequest = serverEvents
                    .Where(c => !dbEvents.TryGetValue(c.Key, out var dbEvent) ||
                        dbEvent.Any(e => e.RemoteVersionId != c.Value.ETag))
                    .Select(c => c.Value.Uri)
                    .ToList();

                if (eventsToRequest.Any())
                {
                    // Cancellation is checked once before any data is downloaded.
                    cancellationToken.ThrowIfCancellationRequested();

                    // GetNextBatch is a local function called with a start index and a chunk size.
                    // It captures eventsToRequest, dbEvents, baseUri and the folder.
                    await new Batch(batchSize: 100, count: eventsToRequest.Count).ExecuteBatchAsync(GetNextBatch);
                }

                // This is reached only after every batch finishes. An exception that escapes a
                // batch leaves the previous status unchanged.
                calendarFolder.SyncStatus = SyncStatus.Synced;
                dbContext.Folders.Update(calendarFolder);

                async Task GetNextBatch(int startIndex, int batchSize)
                {
                    // Skip and Take cut this call's slice out of the full request list.
                    IEnumerable<string> timedEventsBatch = eventsToRequest.Skip(startIndex).Take(batchSize);
                    // Counted in batches of 100 (batchSize is this run's size, smaller in the
                    // last one) and rounded up, so 250 events are logged as 1/3, 2/3 and 3/3.
                    logger.LogInfo($"Synchronizing batch of events: {startIndex / 100 + 1}/{(eventsToRequest.Count + 99) / 100}");

                    // The second request fetches full calendar data for just this slice's URIs.
                    // Entries returned without EventData are dropped.
                    CalendarEventData[] eventsPropData = (await requestExecutor.ExecuteAsync(
                        new CalendarEventsDataRequest(new Uri(baseUri, calendarFolder.RemoteId), timedEventsBatch),
                        cancellationToken)).Where(e => e.EventData != null).ToArray();

                    foreach (CalendarEventData eventsData in eventsPropData)
                    {
                        try
                        {
                            // A resource that fails to parse to a calendar, or that contains no
                            // events, is skipped without a notification.
                            IUniqueComponentList<Ical.Net.CalendarComponents.CalendarEvent>? events = calendarLoader.LoadCalendar(eventsData.EventData)?.Events;
                            if (events != null && events.Any())
                            {
                                // All events of one resource are combined into a single dataset,
                                // tagged with the server ETag, the URI and the local folder id.
                                EventDataset remoteDataset = eventDatasetAdapterFactory.CreateAdapter(events, eventsData.ETag, eventsData.Uri, calendarFolder.Id);

                                // Check locally because many events are not fetched in prior and in that case foreach loop isn't executed at all
                                if (dbEvents.TryGetValue(eventsData.Uri, out var dbEvent))
                                {
                                    // If rows exist under this URI but the provider returns no
                                    // dataset, nothing is written, yet the notification below is
                                    // still sent.
                                    EventDataset? localDataset = datasetProvider.GetByRemoteIds(new[] { eventsData.Uri })?.FirstOrDefault();
                                    if (localDataset != null && localDataset.Any())
                                    {
                                        datasetService.UpdateIfUnchanged(localDataset, remoteDataset, new UpdateOptions()
                                        {
                                            SendEmailOptions = SendEmailOptions.DontSend
                                        });
                                    }
                                }
                                else
                                {
                                    // A resource not known locally is inserted with its reminders
                                    // computed and an event raised.
                                    datasetService.Insert(remoteDataset, new InsertOptions()
                                    {
                                        SendEmailOptions = SendEmailOptions.DontSend,
                                        CalculateReminders = true,
                                        RaiseEvent = true,
                                    });
                                }

                                // SyncDate is taken in UTC at the moment each resource is
                                // processed.
                                eventSynchronizationCompleted.OnNext(new EventSynchronizationCompletedEventArgs()
                                {
                                    SyncDate = DateTime.UtcNow,
                                    ComponentId = remoteDataset.ComponentIdentifier
                                });
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation and connection loss are rethrown and end the whole
                            // sync. Other errors from a single resource are only logged, so one
                            // bad resource does not stop the batch.
                            throw;
                        }
                        catch (ConnectionInterruptedException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            logger.LogError(ex);
                        }

                        // Cancellation is also checked after every resource, so a request takes
                        // effect between events and not only between batches.
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    logger.LogInfo($"Batch synchronized");
                }
            }
        }
    }
}
