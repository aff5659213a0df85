/*
 * Applies local sync bookkeeping to an event dataset and writes the affected events through the
 * calendar account database context. One method resets sync status. The other deletes events
 * flagged MarkedForRemoval and strips flagged attendees and reminders from the remaining events.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Utils;

public class LocalUtils
{
    private readonly ICalendarAccountDbContext dbContext;
    public LocalUtils(ICalendarAccountDbContext dbContext)
    {
        this.dbContext = dbContext;
    }

    public void ClearSyncState(EventDataset dataset)
    {
        // A null dataset is ignored, and Update is called only when the dataset has events.
        dataset?.ResetSyncStatus();
        if (dataset?.Any() == true)
        {
            dbContext.Events.Update(dataset.Events);
        }
    }

    /// <summary>
    /// Unlike ClearSyncState, this method has no null check on dataset. A flagged event is deleted
    /// whole without looking at its children. For other events the child lists are iterated through
    /// ToList copies, so removing items does not change the collection being enumerated.
    /// </summary>
    public void DeleteEntitiesMarkedForRemoval(EventDataset dataset)
    {
        var eventsForMarkedForRemoval = new List<Entities.CalendarEvent>();
        var eventsWithMarkedRelatedEntityData = new List<Entities.CalendarEvent>();
        foreach (var calendarEvent in dataset)
        {
            if (calendarEvent.SyncFlag.HasFlag(SyncFlag.MarkedForRemoval))
            {
                eventsForMarkedForRemoval.Add(calendarEvent);
            }
            else
            {
                bool hasMarkedRelatedData = false;
                foreach (var attendee in calendarEvent.Attendees.ToList())
                {
                    if (attendee.SyncFlag.HasFlag(SyncFlag.MarkedForRemoval))
                    {
                        calendarEvent.Attendees.Remove(attendee);
                        hasMarkedRelatedData = true;
                    }
                }
                foreach (var reminder in calendarEvent.Reminders.ToList())
                {
                    if (reminder.SyncFlag.HasFlag(SyncFlag.MarkedForRemoval))
                    {
                        calendarEvent.Reminders.Remove(reminder);
                        hasMarkedRelatedData = true;
                    }
                }

                if (hasMarkedRelatedData)
                {
                    eventsWithMarkedRelatedEntityData.Add(calendarEvent);
                }
            }
        }
        // Deletes are issued first, and then only the events that actually lost an attendee or
        // reminder are updated.
        if (eventsForMarkedForRemoval.Count > 0)
        {
            dbContext.Events.Delete(eventsForMarkedForRemoval);
        }

        if (eventsWithMarkedRelatedEntityData.Count > 0)
        {
            dbContext.Events.Update(eventsWithMarkedRelatedEntityData);
        }
    }
}
