/*
 * Writes an event dataset's changed sync bookkeeping to the calendar account database and purges
 * entities flagged Deleted. Each public method opens its own context from the injected factory and
 * walks the dataset's events; the sync-flag pass also walks their attendees and reminders. A raw
 * UPDATE is issued only for entities whose DirtyProperties name the affected columns, and those
 * names are then removed, so a repeated call writes nothing. DeleteEntitiesMarkedForRemoval
 * deletes flagged rows from storage and detaches them from the in-memory dataset.
 */
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Storage;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Utils
{
    public class LocalUtils
    {
        /// <summary>
        /// Each operation creates and disposes its own context from this factory.
        /// </summary>
        private readonly IDbContextFactory<CalendarAccountDbContext> calendarAccountDbContextFactory;

        #region CTor

        public LocalUtils(IDbContextFactory<CalendarAccountDbContext> calendarAccountDbContextFactory)
        {
            this.calendarAccountDbContextFactory = calendarAccountDbContextFactory;
        }
        #endregion

        #region ClearSyncState

        /// <summary>
        /// A null dataset is tolerated: the null-conditional skips the reset, and the update below
        /// returns early on null.
        /// </summary>
        public void ClearSyncState(EventDataset dataset)
        {
            dataset?.ResetSyncStatus();
            // Persists only what ResetSyncStatus leaves listed in DirtyProperties, so the reset
            // must run first.
            UpdateSyncFlagsAndLocalVersion(dataset);
        }

        #endregion

        #region UpdateSyncFlagsAndLocalVersion

        /// <summary>
        /// No context is opened for a null or empty dataset. Otherwise a single context serves
        /// every event, attendee and reminder update.
        /// </summary>
        public void UpdateSyncFlagsAndLocalVersion(EventDataset dataset)
        {
            if (dataset != null && dataset.Any())
            {
                using (var storageContext = this.calendarAccountDbContextFactory.Create())
                {
                    dataset.Events.ForEach
                    (
                    e =>
                    {
                        UpdateSyncFlagsAndLocalVersion(e, storageContext);
                        // Children are checked independently of their event, so an attendee or
                        // reminder with dirty flags is written even when the event itself is
                        // clean.
                        e.Attendees.ForEach(a => UpdateSyncFlagsAndLocalVersion(a, storageContext));
                        e.Reminders.ForEach(r => UpdateSyncFlagsAndLocalVersion(r, storageContext));
                }
                    );
                }
            }
        }

        /// <summary>
        /// Table and column names come from nameof, so the entity class and property names must
        /// match the schema. For example, an event with Id 7, SyncFlag cast to 2 and LocalVersion 5
        /// produces UPDATE CalendarEvent SET SyncFlag = 2, LocalVersion = 5 WHERE Id = 7.
        /// </summary>
        private void UpdateSyncFlagsAndLocalVersion(CalendarEvent calendarEvent, CalendarAccountDbContext storageContext)
        {
            if (calendarEvent != null)
            {
                // Either dirty marker triggers a write of both columns, because one statement sets
                // them together.
                if (calendarEvent.DirtyProperties.Contains(nameof(CalendarEvent.SyncFlag))
                    || calendarEvent.DirtyProperties.Contains(nameof(CalendarEvent.LocalVersion)))
                {
                    var commandText = $@"
                    UPDATE {nameof(CalendarEvent)} 
                    SET {nameof(CalendarEvent.SyncFlag)} = {(Int32)calendarEvent.SyncFlag}, {nameof(CalendarEvent.LocalVersion)} = {calendarEvent.LocalVersion} 
                    WHERE {nameof(CalendarEvent.Id)} = {calendarEvent.Id};";

                    storageContext.ExecuteNonQuery(commandText);

                    // Markers are removed only after ExecuteNonQuery returns. If it throws, they
                    // stay set and a later call retries the write.
                    calendarEvent.DirtyProperties.Remove(nameof(CalendarEvent.SyncFlag));
                    calendarEvent.DirtyProperties.Remove(nameof(CalendarEvent.LocalVersion));
                }
            }
        }

        /// <summary>
        /// Same pattern as the event overload, aimed at the CalendarAttendee table.
        /// </summary>
        private void UpdateSyncFlagsAndLocalVersion(CalendarAttendee calendarAttendee, CalendarAccountDbContext storageContext)
        {
            if (calendarAttendee != null)
            {
                if (calendarAttendee.DirtyProperties.Contains(nameof(CalendarAttendee.SyncFlag))
                    || calendarAttendee.DirtyProperties.Contains(nameof(CalendarAttendee.LocalVersion)))
                {
                    var commandText = $@"
                    UPDATE {nameof(CalendarAttendee)} 
                    SET {nameof(CalendarAttendee.SyncFlag)} = {(Int32)calendarAttendee.SyncFlag}, {nameof(CalendarAttendee.LocalVersion)} = {calendarAttendee.LocalVersion} 
                    WHERE {nameof(CalendarAttendee.Id)} = {calendarAttendee.Id};";

                    storageContext.ExecuteNonQuery(commandText);

                    calendarAttendee.DirtyProperties.Remove(nameof(CalendarAttendee.SyncFlag));
                    calendarAttendee.DirtyProperties.Remove(nameof(CalendarAttendee.LocalVersion));
                }
            }
        }

        /// <summary>
        /// Same pattern again, aimed at the CalendarReminder table.
        /// </summary>
        private void UpdateSyncFlagsAndLocalVersion(CalendarReminder calendarReminder, CalendarAccountDbContext storageContext)
        {
            if (calendarReminder != null)
            {
                if (calendarReminder.DirtyProperties.Contains(nameof(CalendarReminder.SyncFlag))
                    || calendarReminder.DirtyProperties.Contains(nameof(CalendarReminder.LocalVersion)))
                {
                    var commandText = $@"
                    UPDATE {nameof(CalendarReminder)} 
                    SET {nameof(CalendarReminder.SyncFlag)} = {(Int32)calendarReminder.SyncFlag}, {nameof(CalendarReminder.LocalVersion)} = {calendarReminder.LocalVersion} 
                    WHERE {nameof(CalendarReminder.Id)} = {calendarReminder.Id};";

                    storageContext.ExecuteNonQuery(commandText);

                    calendarReminder.DirtyProperties.Remove(nameof(CalendarReminder.SyncFlag));
                    calendarReminder.DirtyProperties.Remove(nameof(CalendarReminder.LocalVersion));
                }
            }
        }

        #endregion

        #region UpdateSequence

        /// <summary>
        /// Touches events only, not attendees or reminders, and writes only the ComponentSequence
        /// column.
        /// </summary>
        public void UpdateSequence(EventDataset dataset)
        {
            if (dataset != null && dataset.Any())
            {
                using (var storageContext = this.calendarAccountDbContextFactory.Create())
                {
                    dataset.Events.ForEach
                    (
                    e =>
                    {
                        UpdateSequence(e, storageContext);
                }
                );
                }
            }
        }

        private void UpdateSequence(CalendarEvent calendarEvent, CalendarAccountDbContext storageContext)
        {
            if (calendarEvent != null)
            {
                if (calendarEvent.DirtyProperties.Contains(nameof(CalendarEvent.ComponentSequence)))
                {
                    var commandText = $@"
                    UPDATE {nameof(CalendarEvent)} 
                    SET {nameof(CalendarEvent.ComponentSequence)} = {calendarEvent.ComponentSequence} 
                    WHERE {nameof(CalendarEvent.Id)} = {calendarEvent.Id};";
                    storageContext.ExecuteNonQuery(commandText);
                    // Clearing the marker afterwards keeps a second call from rewriting an
                    // unchanged sequence.
                    calendarEvent.DirtyProperties.Remove(nameof(CalendarEvent.ComponentSequence));
                }
            }
        }

        #endregion

        /// <summary>
        /// Expects a non-null dataset, since the foreach dereferences it directly. A context is
        /// opened even when the dataset is empty.
        /// </summary>
        public void DeleteEntitiesMarkedForRemoval(EventDataset dataset)
        {
            using (var storageContext = this.calendarAccountDbContextFactory.Create())
            {
                // Deleted events are gathered here and removed from the dataset after the loop, so
                // the dataset is not modified while it is still being enumerated.
                var entitiesRemoved = new List<CalendarEvent>();
                foreach (var calendarEvent in dataset)
                {
                    // An event flagged Deleted is deleted from storage. Its attendees and
                    // reminders are still scanned below, and any of them flagged Deleted are
                    // deleted individually too.
                    if (calendarEvent.SyncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Deleted))
                    {
                        entitiesRemoved.Add(calendarEvent);
                        storageContext.Events.Delete(calendarEvent);
                    }

                    // The same collect-then-remove approach is used because Attendees is being
                    // enumerated when matches are found.
                    var removedAttendees = new List<CalendarAttendee>();
                    foreach (var attendee in calendarEvent.Attendees)
                    {
                        if (attendee.SyncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Deleted))
                        {
                            removedAttendees.Add(attendee);
                            storageContext.Attendees.Delete(attendee);
                        }
                    }
                    // Detaches deleted attendees from the in-memory event, so later passes over
                    // this dataset no longer see them.
                    removedAttendees.ForEach(a => calendarEvent.Attendees.Remove(a));

                    var removedReminders = new List<CalendarReminder>();
                    foreach (var reminder in calendarEvent.Reminders)
                    {
                        if (reminder.SyncFlag.HasFlag(Organizer.Common.Enums.SyncFlag.Deleted))
                        {
                            removedReminders.Add(reminder);
                            storageContext.Reminders.Delete(reminder);
                        }
                    }
                    // Mirrors the attendee step for reminders flagged Deleted.
                    removedReminders.ForEach(a => calendarEvent.Reminders.Remove(a));
                }

                // Drops the deleted events from the dataset once enumeration has finished, while
                // the context is still open.
                entitiesRemoved.ForEach(e => dataset.RemoveEvent(e));
            }
        }
    }
}
