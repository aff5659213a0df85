/*
 * Keeps an in-memory map from event id to reminder cache item, so due reminders can be found
 * without querying the database. Load replaces the whole map from a read-only context.
 * HandleEventArgs then keeps the map in step by sending each event of a dataset change to Add,
 * Update or Remove. GetReminderItems returns the items with an untriggered alarm or snooze due at
 * or before the given time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Calendar.Core
{
    public class CalendarRemindersCache : ICalendarRemindersCache
    {
        private readonly IDbContextFactory<CalendarAccountDbContext> contextFactory;
        /// <summary>
        /// Keyed by event id. Load swaps in a new dictionary rather than filling this one.
        /// </summary>
        private Dictionary<int, CalendarReminderCacheItem> items = new Dictionary<int, CalendarReminderCacheItem>();

        public CalendarRemindersCache(IDbContextFactory<CalendarAccountDbContext> contextFactory)
        {
            this.contextFactory = contextFactory;
        }

        /// <summary>
        /// Loads the cache from datbase.
        /// </summary>
        public void Load()
        {
            using (var context = this.contextFactory.CreateReadOnly())
            {
                // ToDictionary throws if the query returns the same event id twice.
                var loadedItems = context.GetEventsWithNextReminderOrSnoozed()
                    .Select(e => new CalendarReminderCacheItem(e.Id, e.NextReminderDateTime, e.SnoozedReminders))
                    .ToList();

                this.items = loadedItems.ToDictionary(e => e.EventId, e => e);
            }
        }

        public void HandleEventArgs(EventDatasetArgs eventArgs)
        {
            foreach (var eventEntity in eventArgs.EventDataset)
            {
                switch (eventArgs.EventType)
                {
                    case OfficeSuite.Calendar.Storage.Enums.EventDatasetArgsType.Added:
                        this.Add(eventEntity);
                        break;
                    case OfficeSuite.Calendar.Storage.Enums.EventDatasetArgsType.Modified:
                        this.Update(eventEntity);
                        break;
                    case OfficeSuite.Calendar.Storage.Enums.EventDatasetArgsType.Removed:
                        this.Remove(eventEntity);
                        break;
                }
            }
        }

        public void Add(Calendar.Storage.Entities.CalendarEvent eventEntity)
        {
            // An id that is already cached is ignored, so the existing item keeps its triggered
            // flags.
            if (!this.items.ContainsKey(eventEntity.Id))
            {
                this.items.Add(eventEntity.Id, new CalendarReminderCacheItem(eventEntity.Id, eventEntity.NextReminderDateTime, eventEntity.SnoozedReminders));
            }
        }

        public void Update(Calendar.Storage.Entities.CalendarEvent eventEntity)
        {
            if (this.items.ContainsKey(eventEntity.Id))
            {
                // Events with neither a next reminder nor a snooze leave the cache. Otherwise the
                // item's own Update keeps the triggered state for alarm times that did not change.
                if (eventEntity.NextReminder.HasValue || eventEntity.SnoozedReminders.Count > 0)
                {
                    this.items[eventEntity.Id].Update(eventEntity.NextReminderDateTime, eventEntity.SnoozedReminders);
                }
                else
                {
                    this.Remove(eventEntity);
                }
            }
            else
            {
                // An unknown id is added here even when it has no reminders; the removal check
                // above applies only to cached ids.
                this.Add(eventEntity);
            }
        }

        public void Remove(Calendar.Storage.Entities.CalendarEvent eventEntity)
        {
            if (this.items.ContainsKey(eventEntity.Id))
            {
                this.items.Remove(eventEntity.Id);
            }
        }

        public List<CalendarReminderCacheItem> GetReminderItems(DateTime endDate)
        {
            // endDate is passed as the current time, so an item counts when any untriggered alarm
            // falls at or before it.
            return this.items.Values.Where(e => e.GetFirstDueAlarm(endDate).HasValue).ToList();
        }

        public void Clear()
        {
            this.items.Clear();
        }
    }
}
