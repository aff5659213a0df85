using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Events;

namespace OfficeSuite.Calendar.Core.Interfaces
{
    /// <summary>
    ///     A cache containing all upcoming reminders.
    /// </summary>
    public interface ICalendarRemindersCache
    {
        /// <summary>
        ///     Load the reminder cache with reminders.
        /// </summary>
        void Load();
        /// <summary>
        ///     Handle changes to the <see cref="CalendarEvent" />.
        /// </summary>
        /// <param name="eventArgs">All changed events in the <see cref="EventDataset" />.</param>
        void HandleEventArgs(EventDatasetArgs eventArgs);
        /// <summary>
        ///     Add the event to the cache.
        /// </summary>
        /// <param name="eventEntity">Event to add.</param>
        void Add(CalendarEvent eventEntity);
        /// <summary>
        ///     Update the event in the cache.
        /// </summary>
        /// <param name="eventEntity">Event to update.</param>
        void Update(CalendarEvent eventEntity);
        /// <summary>
        ///     Remove the event from the cache.
        /// </summary>
        /// <param name="eventEntity">Event to remove.</param>
        void Remove(CalendarEvent eventEntity);
        /// <summary>
        ///     Get a list of all next reminders, up to <paramref name="endDate" />.
        /// </summary>
        /// <param name="endDate">The point to return all reminders up to.</param>
        /// <returns>A list of reminders up to a point in time <paramref name="endDate" />.</returns>
        List<CalendarReminderCacheItem> GetReminderItems(DateTime endDate);
        /// <summary>
        ///     Clear the cache.
        /// </summary>
        void Clear();
    }
}
