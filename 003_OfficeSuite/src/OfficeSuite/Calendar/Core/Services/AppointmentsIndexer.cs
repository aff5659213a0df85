using QuareFen;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Enums;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Core.Services;

/// <summary>
/// Reads queued "INDEX" operations for appointments and applies each one to the full-text index.
/// Every recognised item is deleted from the queue once handled, and EventIndexed is raised with
/// its appointment id.
/// </summary>
internal class AppointmentsIndexer : HtmlWordExtractorIndexerServiceBase<OperationQueueItem>, IAppointmentIndexer
{
    public event EventHandler<CalendarEventIndexedEventArgs>? EventIndexed;
    private readonly ICalendarAccountDbContext dbContext;
    private readonly ICalendarAccountIndexDbContext indexContext;
    private const string IndexOperation = "INDEX";
    /// <summary>
    /// Holds the highest queue id already fetched, so each poll reads only newer items. It lives
    /// only in memory and starts at zero, so the first poll after start reads every pending item.
    /// </summary>
    private ulong lastIndexedOperationId = 0;
    private const string Separator = " ";
    private IReadOnlyDictionary<string, IndexOperationType> indexOperationMap = new Dictionary<string, IndexOperationType>
    {
        { nameof(IndexOperationType.Insert), IndexOperationType.Insert },
        { nameof(IndexOperationType.Delete), IndexOperationType.Delete },
        { nameof(IndexOperationType.Summary), IndexOperationType.Summary },
        { nameof(IndexOperationType.Description), IndexOperationType.Description },
        { nameof(IndexOperationType.Location), IndexOperationType.Location },
        { nameof(IndexOperationType.OrganizerDisplayName), IndexOperationType.OrganizerDisplayName },
        { nameof(IndexOperationType.OrganizerAddress), IndexOperationType.OrganizerAddress },
        { nameof(IndexOperationType.InsertAttendee), IndexOperationType.InsertAttendee },
        { nameof(IndexOperationType.DeleteAttendee), IndexOperationType.DeleteAttendee },
        { nameof(IndexOperationType.UpdateAttendeeAddress), IndexOperationType.UpdateAttendeeAddress },
        { nameof(IndexOperationType.UpdateAttendeeDisplayName), IndexOperationType.UpdateAttendeeDisplayName }
    };

    public AppointmentsIndexer(IDispatcher dispatcher,
                               ILogger logger,
                               IHtmlWordExtractor htmlWordExtractor,
                               ICalendarAccountDbContext dbContext,
                               ICalendarAccountIndexDbContext indexContext)
        : base(dispatcher, logger, htmlWordExtractor)
    {
        this.dbContext = dbContext;
        this.indexContext = indexContext;
    }

    protected override Task<OperationQueueItem[]> GetItemsForIndexing(CancellationToken cancellationToken)
    {
        // Advancing to the last element assumes FindByKeyAndAboveId returns items in ascending id
        // order. Otherwise items between two polls could be skipped.
        var operationQueueItems = dbContext.OperationQueue.FindByKeyAndAboveId(IndexOperation, lastIndexedOperationId).ToArray();
        if (operationQueueItems.Length > 0)
            lastIndexedOperationId = operationQueueItems[^1].Id;

        return Task.FromResult(operationQueueItems);
    }
    
    protected override async Task ProcessItem(OperationQueueItem item, CancellationToken cancellationToken)
    {
        // A Value with no entry in the map is only logged. The item stays in the queue, but
        // lastIndexedOperationId has already moved past it, so it is not fetched again until
        // restart.
        if (indexOperationMap.TryGetValue(item.Value, out var operation))
        {
            switch (operation)
            {
                case IndexOperationType.Insert:
                    await IndexInsertEvent(item, cancellationToken);
                    break;
                case IndexOperationType.Delete:
                    IndexDeleteEvent(item);
                    break;
                case IndexOperationType.Summary:
                    IndexEventSummary(item);
                    break;
                case IndexOperationType.Description:
                    await IndexEventDescription(item, cancellationToken);
                    break;
                case IndexOperationType.Location:
                    IndexEventLocation(item);
                    break;
                case IndexOperationType.OrganizerDisplayName:
                case IndexOperationType.OrganizerAddress:
                    IndexEventOrganizer(item);
                    break;
                case IndexOperationType.InsertAttendee:
                    IndexInsertAttendee(item);
                    break;
                case IndexOperationType.DeleteAttendee:
                    IndexDeleteAttendee(item);
                    break;
                case IndexOperationType.UpdateAttendeeAddress:
                case IndexOperationType.UpdateAttendeeDisplayName:
                    IndexAttendee(item);
                    break;
                default:
                    // Unreachable with the current map, since every mapped value has a case. A new
                    // map entry without a case is still dequeued and announced.
                    logger.LogError($"Unsupported Index Operation Type: {operation}");
                    break;
            }

            // Runs even when the appointment was not found and nothing was written to the index,
            // so a stale item is not retried.
            dbContext.OperationQueue.Delete(item);
            
            ThreadSafeInvoke(EventIndexed, new CalendarEventIndexedEventArgs
            {
                IndexOperations = new List<CalendarEventIndexedData>
                {
                    new()
                    {
                        EventId = item.EntityId,
                        OperationType = operation
                    }
                }
            });
        }
        else
            logger.LogError($"Invalid Operation Queue VALUE: {item.Value}");
    }
    
    protected override Task InitialSync()
    {
        // Both transactions span the whole resync, so the index cleanup and the requeue commit
        // together. The index transaction commits first, so a failure between the two commits can
        // leave the index changed while the queue changes roll back.
        using var calendarDbTransaction = dbContext.BeginTransaction();
        using var calendarIndexTransaction = indexContext.BeginTransaction();

        var eventIds = dbContext.Events.GetAllIds().ToHashSet();
        var indexedEventIds = indexContext.GetIndexedIds().ToHashSet();

        var eventsToIndex = new HashSet<ulong>(eventIds);
        eventsToIndex.ExceptWith(indexedEventIds);
        var eventsToIndexList = eventsToIndex.ToList();

        // Index entries whose appointment no longer exists are removed directly, not through
        // queued Delete items.
        var indexedEventsToDelete = new HashSet<ulong>(indexedEventIds);
        indexedEventsToDelete.ExceptWith(eventIds);
        foreach (var eventId in indexedEventsToDelete)
        {
            indexContext.DeleteEventContent(eventId);
            indexContext.DeleteAttendeeContent(eventId);
        }

        // Clears any pending INDEX items for appointments about to be requeued, so each one gets
        // exactly one fresh Insert, plus InsertAttendee when it has attendees.
        var operationQueueItems = dbContext.OperationQueue.FindByKeyAndIds(IndexOperation, eventsToIndexList);
        dbContext.OperationQueue.Delete(operationQueueItems);

        var operationQueueItemsToInsert = new List<OperationQueueItem>(eventsToIndexList.Count);
        foreach (var eventId in eventsToIndexList)
        {
            operationQueueItemsToInsert.Add(new OperationQueueItem
            {
                EntityId = eventId,
                Key = IndexOperation,
                Value = nameof(IndexOperationType.Insert)
            });

            // Insert writes no attendee text, so attendees need their own item. It is queued after
            // Insert for the same appointment.
            if (dbContext.Attendees.EventHasAttendees(eventId))
                operationQueueItemsToInsert.Add(new OperationQueueItem
                {
                    EntityId = eventId,
                    Key = IndexOperation,
                    Value = nameof(IndexOperationType.InsertAttendee)
                });
        }

        dbContext.OperationQueue.Insert(operationQueueItemsToInsert);

        calendarIndexTransaction.Commit();
        calendarDbTransaction.Commit();
        
        return Task.CompletedTask;
    }

    private async Task IndexInsertEvent(OperationQueueItem item, CancellationToken cancellationToken)
    {
        var eventId = item.EntityId;
        var calendarEvent = dbContext.Events.Find(eventId);

        if (calendarEvent != null)
        {
            var description = calendarEvent.Description;
            // Null or blank descriptions skip word extraction and are stored as they are.
            if (!string.IsNullOrWhiteSpace(description))
                description = await ExtractWords(item, description, cancellationToken);

            // The four index rows for one appointment are committed together, so a search never
            // sees a partly indexed appointment.
            using var transaction = indexContext.BeginTransaction();

            indexContext.DescriptionIndexes.Insert(new[]
            {
                new CalendarEventDescriptionIndex
                {
                    EntityId = eventId,
                    Content = description
                }
            });

            indexContext.SummaryIndexes.Insert(new[]
            {
                new CalendarEventSummaryIndex
                {
                    EntityId = eventId,
                    Content = calendarEvent.Summary
                }
            });

            indexContext.LocationIndexes.Insert(new[]
            {
                new CalendarEventLocationIndex
                {
                    EntityId = eventId,
                    Content = calendarEvent.Location
                }
            });

            indexContext.OrganizerIndexes.Insert(new[]
            {
                new CalendarEventOrganizerIndex
                {
                    EntityId = eventId,
                    Content = $"{calendarEvent.GetOrganizerEmail()} {calendarEvent.OrganizerDisplayName}"
                }
            });
            
            transaction.Commit();
        }
    }

    private void IndexDeleteEvent(OperationQueueItem item)
    {
        using var transaction = indexContext.BeginTransaction();
        // Removes only the event content. Attendee content is left for DeleteAttendee items or for
        // InitialSync to clear.
        indexContext.DeleteEventContent(item.EntityId);
        transaction.Commit();
    }

    private void IndexEventSummary(OperationQueueItem item)
    {
        var calendarEvent = dbContext.Events.Find(item.EntityId);

        if (calendarEvent != null)
            indexContext.SummaryIndexes.Update(item.EntityId, calendarEvent.Summary);
    }

    private async Task IndexEventDescription(OperationQueueItem item, CancellationToken cancellationToken)
    {
        var calendarEvent = dbContext.Events.Find(item.EntityId);

        if (calendarEvent != null)
        {
            var description = calendarEvent.Description;
            if (!string.IsNullOrWhiteSpace(description))
                description = await ExtractWords(item, description, cancellationToken);

            indexContext.DescriptionIndexes.Update(item.EntityId, description);
        }
    }

    private void IndexEventLocation(OperationQueueItem item)
    {
        var calendarEvent = dbContext.Events.Find(item.EntityId);

        if (calendarEvent != null)
            indexContext.LocationIndexes.Update(item.EntityId, calendarEvent.Location);
    }

    private void IndexEventOrganizer(OperationQueueItem item)
    {
        var calendarEvent = dbContext.Events.Find(item.EntityId);

        if (calendarEvent != null)
        {
            var organizerEmail = calendarEvent.GetOrganizerEmail();
            indexContext.OrganizerIndexes.Update(item.EntityId, $"{organizerEmail} {calendarEvent.OrganizerDisplayName}");
        }
    }
    
    /// <summary>
    /// Rebuilds the whole attendee text from the current attendee rows. Two attendees become "a@x
    /// Ann b@y Bob". The row is updated if present, otherwise inserted.
    /// </summary>
    private void IndexEventAttendees(OperationQueueItem item)
    {
        var attendees = dbContext.Attendees.Find(CalendarAttendeeColumn.EventId, item.EntityId)
            .Select(a => a.GetEmail() + Separator + a.DisplayName);

        var content = string.Join(Separator, attendees);
        
        if (indexContext.AttendeeIndexes.Exists(item.EntityId))
            indexContext.AttendeeIndexes.Update(item.EntityId, content);
        else
            indexContext.AttendeeIndexes.Insert(new[]
            {
                new CalendarEventAttendeeIndex
                {
                    EntityId = item.EntityId,
                    Content = content
                }
            });
    }

    /// <summary>
    /// Insert and update of attendees both rebuild the full text, because the stored value is one
    /// joined string per appointment.
    /// </summary>
    private void IndexInsertAttendee(OperationQueueItem item)
    {
        IndexEventAttendees(item);
    }

    private void IndexAttendee(OperationQueueItem item)
    {
        IndexEventAttendees(item);
    }

    /// <summary>
    /// The text is rebuilt from the attendees that remain. If no index row exists,
    /// DeleteAttendeeContent is called instead, so nothing is inserted here.
    /// </summary>
    private void IndexDeleteAttendee(OperationQueueItem item)
    {
        var attendees = dbContext.Attendees.Find(CalendarAttendeeColumn.EventId, item.EntityId)
            .Select(a => a.GetEmail() + Separator + a.DisplayName);

        var content = string.Join(Separator, attendees);
        
        if (indexContext.AttendeeIndexes.Exists(item.EntityId))
            indexContext.AttendeeIndexes.Update(item.EntityId, content);
        else
            indexContext.DeleteAttendeeContent(item.EntityId);
    }
    
    /// <summary>
    /// Invokes the handler delegate that was passed in, so a concurrent unsubscribe cannot null it
    /// between the check and the call.
    /// </summary>
    private void ThreadSafeInvoke<T>(EventHandler<T>? eventHandler, T eventArgs)
    {
        eventHandler?.Invoke(this, eventArgs);
    }

    /// <summary>
    /// Returns the appointment id, not the queue id, so the base class sees several queue items for
    /// one appointment under the same id.
    /// </summary>
    protected override ulong GetId(OperationQueueItem item)
    {
        return item.EntityId;
    }

    Task IAppointmentIndexer.ActivateAsync()
    {
        return base.ActivateAsync();
    }

    Task IAppointmentIndexer.DeactivateAsync()
    {
        return base.DeactivateAsync();
    }

    void IAppointmentIndexer.WakeUp()
    {
        base.WakeUp();
    }
}
