/*
 * Loads calendar events from the account database and groups them into EventDataset objects, each
 * holding the events that share one component identifier within one folder. Queries go through the
 * context's Events store, and methods that can yield several datasets pass rows to BuildDatasets.
 * Lookup by remote id depends on an account setting: if recurrence children share the root's
 * remote id, one query is enough. Otherwise a partial query finds component ids per folder, and a
 * second query loads the full series. Null or empty component ids throw in some methods and yield
 * null in others.
 */
using QuareFen.Core.Contracts;
using OfficeSuite.Calendar.Core.Interfaces;
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using System.Linq;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Core.DataProviders
{
    internal class DatasetProvider : IDatasetProvider
    {
        /// <summary>
        /// Used only for the warning in TryGetByComponentIdAndFolder.
        /// </summary>
        private readonly ILogger logger;
        /// <summary>
        /// Read only by GetByRemoteIds to choose its lookup strategy.
        /// </summary>
        private readonly ICalendarAccountSettings calendarAccountSettings;
        private readonly ICalendarAccountDbContext dbContext;

        public DatasetProvider(ILogger logger, ICalendarAccountSettings calendarAccountSettings, ICalendarAccountDbContext dbContext)
        {
            this.logger = logger;
            this.calendarAccountSettings = calendarAccountSettings;
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Groups by component identifier, then by folder, so the same series in two folders
        /// becomes two datasets. Example: A and B in series X folder 1, C in series X folder 2 and
        /// D in series Y folder 1 give {A,B}, {C}, {D}. Empty input gives an empty list.
        /// </summary>
        private List<EventDataset> BuildDatasets(IReadOnlyList<CalendarEvent> calendarEvents)
        {
            var result = new List<EventDataset>();
            var eventsGroupedByComponentId = calendarEvents.GroupBy(e => e.ComponentIdentifier);
            foreach (var eventsByComponentIdGroup in eventsGroupedByComponentId)
            {
                var eventsByFolderId = eventsByComponentIdGroup.GroupBy(e => e.FolderId);
                foreach (var eventsGroupedByFolder in eventsByFolderId)
                {
                    EventDataset item = new EventDataset(eventsGroupedByFolder.ToList());
                    result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// Null or empty ids throw ArgumentNullException. Matching events may span folders, so one
        /// dataset per folder is returned.
        /// </summary>
        public IEnumerable<EventDataset> GetByRecurrenceId(string componentId, long recurrenceId)
        {
            if(string.IsNullOrEmpty(componentId))
            {
                throw new System.ArgumentNullException(nameof(componentId));
            }

            var events = dbContext.Events.FindEventsByComponentIdAndRecurrenceId(componentId, recurrenceId);
            return BuildDatasets(events);
        }

        public IEnumerable<EventDataset> GetByComponentId(string componentId)
        {
            if(string.IsNullOrEmpty(componentId))
            {
                throw new System.ArgumentNullException(nameof(componentId));
            }

            var events = dbContext.Events.Find(CalendarEventColumn.ComponentIdentifier, componentId);
            return BuildDatasets(events);
        }

        /// <summary>
        /// A null or empty id returns null without querying; any other id gives a dataset, which is
        /// empty when nothing matched.
        /// </summary>
        public EventDataset GetByComponentIdAndFolder(string componentIdentifier, ulong folderId)
        {
            EventDataset dataset = null;

            if (!string.IsNullOrEmpty(componentIdentifier))
            {
                dataset = new EventDataset(dbContext.Events.FindEventsByComponentIdAndFolder(componentIdentifier, folderId));
            }

            return dataset;
        }

        /// <summary>
        /// Returns false and logs a warning for both a null and an empty dataset, so a true result
        /// means a non-empty dataset.
        /// </summary>
        public bool TryGetByComponentIdAndFolder(string eventComponentId, ulong folderId, out EventDataset dataset)
        {
            dataset = GetByComponentIdAndFolder(eventComponentId, folderId);
            var datasetExists = dataset != null && dataset.Any();
            if(!datasetExists)
            {
                logger.LogWarn($"No event was found with Component Id: {eventComponentId} and folder: {folderId}");
            }

            return datasetExists;
        }

        public EventDataset GetByComponentIdAndFolder(string componentIdentifier, ulong folderId, long recurrenceId)
        {
            EventDataset dataset = null;

            if (!string.IsNullOrEmpty(componentIdentifier))
            {
                dataset = new EventDataset(dbContext.Events.FindEventsByComponentIdAndFolderAndRecurrenceId(componentIdentifier, folderId, recurrenceId));
            }

            return dataset;
        }

        /// <summary>
        /// For an unknown event id the component id stays null, so the lookup below returns null
        /// and the zero folder fallback is never queried.
        /// </summary>
        public EventDataset GetByEventId(ulong eventId)
        {
            var calendarEvent = dbContext.Events.Find(eventId);
            string eventComponentId = calendarEvent?.ComponentIdentifier;
            ulong folderId = calendarEvent?.FolderId ?? 0;

            return GetByComponentIdAndFolder(eventComponentId, folderId);
        }

        /// <summary>
        /// An empty id list returns an empty list without touching the database.
        /// </summary>
        public IReadOnlyList<EventDataset> GetByComponentIdsAndFolder(IReadOnlyList<string> componentIds, ulong folderId)
        {
            List<EventDataset> result = new List<EventDataset>();
            if (componentIds.Count() > 0)
            {
                var events = dbContext.Events.FindEventsByComponentIdsAndFolderId(componentIds, folderId);
                result = BuildDatasets(events);
            }

            return result;
        }
        /// <summary>
        /// Never returns null: both empty input and a null query result become an empty list.
        /// </summary>
        public IReadOnlyList<CalendarEvent> GetEventsByRemoteIds(IReadOnlyList<string> remoteIds)
        {
            IReadOnlyList<CalendarEvent> result = null;
            if (remoteIds.Count() > 0)
            {
                //find all events by remote ids non recurring or recurring
                result = dbContext.Events.FindWhereIn(CalendarEventColumn.RemoteId, remoteIds);
            }

            return result ?? new List<CalendarEvent>();
        }
        /// <summary>
        /// When children share the root's remote id, matching remote ids already finds whole
        /// series. Otherwise children with their own remote ids would be missed, so the else branch
        /// widens the search to every event of each matched series.
        /// </summary>
        public IReadOnlyList<EventDataset> GetByRemoteIds(IReadOnlyList<string> remoteIds)
        {
            List<EventDataset> result = null;
            
            if (remoteIds.Count() > 0)
            {
                if (this.calendarAccountSettings.RecurrenceChildrenHasSameRemoteIdAsRoot)
                {
                    var events = dbContext.Events.FindWhereIn(CalendarEventColumn.RemoteId, remoteIds);
                    result= BuildDatasets(events);
                }
                else
                {
                    //try to reserve some memory
                    result = new List<EventDataset>(remoteIds.Count * 3);

                    // Here we must fetch both the events and their children
                    var partialEvents = dbContext.Events.FindPartialWhereIn(
                        CalendarEventColumn.RemoteId,
                        remoteIds,
                        new List<CalendarEventColumn> {
                                CalendarEventColumn.RecurrenceId,
                                CalendarEventColumn.ComponentIdentifier,
                                CalendarEventColumn.FolderId
                        });

                    // The partial query read only recurrence id, component id and folder. Grouping
                    // by folder lets each folder's component ids be reloaded in full, children
                    // included.
                    var eventsGroupedBuFolder = partialEvents.GroupBy(x => x.FolderId);
                    foreach (var eventsByFolderGroup in eventsGroupedBuFolder)
                    {
                        var componentIdsByFolder = eventsByFolderGroup.Select(x => x.ComponentIdentifier).ToList();
                        var eventsByComponentIdsAndFolder = GetByComponentIdsAndFolder(componentIdsByFolder, eventsByFolderGroup.Key);
                        result.AddRange(eventsByComponentIdsAndFolder);
                    }
                }
            }

            // For empty input, result is still null here and becomes an empty list.
            return result ?? new List<EventDataset>();
        }

        /// <summary>
        /// Loads every event of the account into memory before grouping.
        /// </summary>
        public IReadOnlyList<EventDataset> GetAll()
        {
            var events = dbContext.Events.AsEnumerable().ToList();
            return BuildDatasets(events);
        }

        public IReadOnlyList<EventDataset> GetByFolderId(ulong folderId)
        {
            var events = dbContext.Events.Find(CalendarEventColumn.FolderId, folderId);
            return BuildDatasets(events);
        }
    }
}
