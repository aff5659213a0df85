/*
 * Applies server-to-client changes to locally stored calendar events by overriding the hooks of
 * DatasetService so that no email is sent and no attendee, reminder or event change is refused.
 * Update and UpdateIfUnchanged force SendEmailOptions.DontSend and hand the base Update a
 * predicate: for Update it always allows the change, and for UpdateIfUnchanged it is the version
 * comparison in CanUpdate. TrySetRemoteIdAndETag and TryClearFlag each load the events of one
 * component in one folder inside a transaction, write back only the events they changed, and
 * commit only when something changed. Reminder recalculation reloads the stored dataset through
 * DatasetProvider and passes it to RemindersService.
 */
using NodaTime;

using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Enums;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Storage.Data;

using System.Runtime.InteropServices;

namespace OfficeSuite.Calendar.Core.Sync.Services.Data.ServerToClient
{
    /// <summary>
    /// Implements IServerDatasetService on top of DatasetService; every hook overridden below
    /// ignores its SendEmailOptions argument.
    /// </summary>
    internal class ServerDatasetService : DatasetService, IServerDatasetService
    {
        /// <summary>
        /// Keeps no state of its own; all dependencies go to the base class and are reached through
        /// its DbContext, Logger, DatasetProvider and RemindersService members.
        /// </summary>
        public ServerDatasetService(
            ICalendarAccountDbContext dbContext,
            IObserver<EventDatasetArgs> eventsObserver,
            IDatasetProvider datasetProvider,
            ILogger logger,
            IRemindersService remindersService,
            IDatasetRecurrenceService datasetRecurrenceService)
            : base(dbContext, eventsObserver, datasetProvider, logger, remindersService, datasetRecurrenceService)
        {

        }


        /// <summary>
        /// Returns false when the stored dataset's versions no longer match the dataset the caller
        /// started from, so UpdateIfUnchanged leaves the stored events alone.
        /// </summary>
        protected bool CanUpdate(EventDataset originalDataset, EventDataset latestDatabaseDataset)
        {
            // Compares the sum of AggregateLocalVersion over all events on each side, not event by
            // event; for example, an original of 3 and 5 sums to 8, a stored 3 and 6 sums to 9,
            // and the update is skipped.
            if (originalDataset.Aggregate((ulong)0, (a, c) => a + c.AggregateLocalVersion) != latestDatabaseDataset.Aggregate((ulong)0, (a, c) => a + c.AggregateLocalVersion))
            {
                /// Skip updating this Item as it contains newer changes which lead to a different AggregateLocalVersion
                /// they should not be processed since the Client sync will most likely overwrite them.
                Logger.LogInfo($"Event {latestDatabaseDataset.ComponentIdentifier} in Folder: {latestDatabaseDataset.FolderId} with RemoteId: {latestDatabaseDataset.RemoteId} contains newer C2S updates. Skipping S2C changes.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes every event of the dataset in one call.
        /// </summary>
        protected override void DeleteDataset(EventDataset eventDataset, SendEmailOptions sendEmailOptions)
        {
            DbContext.Events.Delete(eventDataset.ToList());
        }

        protected override void PrepareAttendeeInsert(CalendarAttendee attendee,
                                                   CalendarEvent calendarEvent,
                                                   SendEmailOptions sendEmailOptions)
        {
            // Each insert and update hook resets the sync status on the local entity before it is
            // stored.
            attendee.ResetSyncStatus();
        }

        protected override void PrepareReminderInsert(CalendarReminder reminder,
                                                   CalendarEvent calendarEvent,
                                                   SendEmailOptions sendEmailOptions)
        {
            reminder.ResetSyncStatus();
        }

        protected override void PrepareEventInsert(CalendarEvent calendarEvent,
                                                   SendEmailOptions sendEmailOptions)
        {
            calendarEvent.ResetSyncStatus();
        }

        /// <summary>
        /// Resets the stored attendee, not updatedAttendee, and always returns true, so this
        /// service never vetoes an attendee update.
        /// </summary>
        protected override bool CanUpdateAttendee(CalendarAttendee attendee,
                                               CalendarEvent calendarEvent,
                                               CalendarAttendee updatedAttendee,
                                               SendEmailOptions sendEmailOptions)
        {
            attendee.ResetSyncStatus();

            return true;
        }

        /// <summary>
        /// Like CanUpdateAttendee: resets the stored reminder and always allows the update.
        /// </summary>
        protected override bool CanUpdateReminder(CalendarReminder reminder,
                                                  CalendarEvent calendarEvent,
                                                  CalendarReminder updatedReminder,
                                                  SendEmailOptions sendEmailOptions)
        {
            reminder.ResetSyncStatus();

            return true;
        }

        /// <summary>
        /// Left empty, so nothing runs here after attendees change.
        /// </summary>
        protected override void OnAttendeesUpdated(CalendarEvent calendarEvent,
                                                  SendEmailOptions sendEmailOptions)
        {

        }

        /// <summary>
        /// Resets the original event and always allows the update.
        /// </summary>
        protected override bool CanUpdateEvent(CalendarEvent originalEvent,
                                               SendEmailOptions sendEmailOptions)
        {
            originalEvent.ResetSyncStatus();
            return true;
        }

        /// <summary>
        /// Overrides the public Update so that changes from the server never send email.
        /// </summary>
        public override bool Update(EventDataset updatedDataset,
                                    UpdateOptions options)
        {
            if (updatedDataset is null)
            {
                throw new ArgumentNullException(nameof(updatedDataset));
            }
            if (options is null)
            {
                throw new ArgumentNullException(nameof(options));
            }
            // This writes into the caller's options object, so the caller sees DontSend after the
            // call returns.
            options.SendEmailOptions = SendEmailOptions.DontSend;

            // The predicate always returns true, so no version check gates this update, unlike
            // UpdateIfUnchanged.
            return Update(updatedDataset, _ => true, options, updateProtocolInfo: true, checkForReschedulingChanges: false);
        }
        /// <summary>
        /// Applies updatedDataset only if the stored events still carry the versions that
        /// originalDataset had.
        /// </summary>
        public bool UpdateIfUnchanged(EventDataset originalDataset,
                                      EventDataset updatedDataset,
                                      UpdateOptions options)
        {
            if (originalDataset is null)
            {
                throw new ArgumentNullException(nameof(originalDataset));
            }
            if (updatedDataset is null)
            {
                throw new ArgumentNullException(nameof(updatedDataset));
            }
            if (options is null)
            {
                throw new ArgumentNullException(nameof(options));
            }
            options.SendEmailOptions = SendEmailOptions.DontSend;

            // The base Update calls this lambda with a dataset that CanUpdate compares against
            // originalDataset; false skips the update.
            return Update(updatedDataset, latestDataset => CanUpdate(originalDataset, latestDataset), options, updateProtocolInfo: true, checkForReschedulingChanges: false);
        }

        protected override void RemoveAttendee(CalendarAttendee attendee,
                                               CalendarEvent calendarEvent,
                                               SendEmailOptions sendEmailOptions)
        {
            // Removes the attendee only from the event's collection; no database call is made
            // here.
            calendarEvent.Attendees.Remove(attendee);
        }

        protected override void RemoveReminder(CalendarReminder reminder,
                                               CalendarEvent calendarEvent,
                                               SendEmailOptions sendEmailOptions)
        {
            calendarEvent.Reminders.Remove(reminder);
        }

        protected override void RemoveEvents(IReadOnlyList<CalendarEvent> calendarEvents,
                                             SendEmailOptions sendEmailOptions)
        {
            // Deletes all the given events in one call, as DeleteDataset does.
            DbContext.Events.Delete(calendarEvents);
        }

        /// <summary>
        /// Reloads the stored events for the component and folder and recalculates reminders; a
        /// null or empty result skips the calculation.
        /// </summary>
        protected override void CalculateRemindersOnInsert(string componentId, ulong folderId)
        {
            EventDataset startDateEventDataset = DatasetProvider.GetByComponentIdAndFolder(componentId, folderId);
            if (startDateEventDataset is not null && startDateEventDataset.Any())
            {
                RemindersService.CalculateReminders(startDateEventDataset);
            }
        }

        /// <summary>
        /// Same steps as CalculateRemindersOnInsert.
        /// </summary>
        protected override void CalculateRemindersOnUpdate(string componentId, ulong folderId)
        {
            EventDataset startDateEventDataset = DatasetProvider.GetByComponentIdAndFolder(componentId, folderId);
            if (startDateEventDataset is not null && startDateEventDataset.Any())
            {
                RemindersService.CalculateReminders(startDateEventDataset);
            }
        }

        protected override void CopyAttendee(CalendarAttendee from, CalendarAttendee to)
        {
            // Delegates to CopySynchronizableProperties on from, passing to.
            from.CopySynchronizableProperties(to);
        }

        /// <summary>
        /// Left empty, so no inspection happens on insert.
        /// </summary>
        protected override void DebugInspectDatasetOnInsert(EventDataset eventDataset)
        {
        }

        /// <summary>
        /// Left empty, so no inspection happens on update.
        /// </summary>
        protected override void DebugInspectDatasetOnUpdate(EventDataset eventDataset, EventDataset updatedDataset)
        {
        }

        /// <summary>
        /// eventMetadatas is keyed by RecurrenceId, so a series master and each exception are
        /// matched one by one. Returns true when a RemoteId or ETag changed or an event was deleted.
        /// </summary>
        public bool TrySetRemoteIdAndETag(string componentId, ulong folderId, Dictionary<long, CalendarEventResourceMetadata> eventMetadatas)
        {
            bool modified = false;
            // Disposing the transaction without Commit means nothing is committed when no event
            // changed or no dataset was found.
            using var transaction = DbContext.BeginTransaction();

            // A null result skips the loop and returns false.
            EventDataset calendarEvents = DatasetProvider.GetByComponentIdAndFolder(componentId, folderId);
            if (calendarEvents is not null)
            {
                foreach (CalendarEvent calendarEvent in calendarEvents)
                {
                    bool updateInDatabase = false;
                    // Events whose RecurrenceId has no entry in eventMetadatas fall to the branch
                    // below.
                    if (eventMetadatas.TryGetValue(calendarEvent.RecurrenceId, out var metadata))
                    {
                        if (calendarEvent.RemoteId != metadata.ResourceAddress)
                        {
                            calendarEvent.RemoteId = metadata.ResourceAddress;
                            Logger.LogInfo($"ServerDatasetService: Event ID {componentId} in folder {folderId} has new RemoteId: {metadata.ResourceAddress}");
                            updateInDatabase = true;
                        }
                        if (calendarEvent.RemoteVersionId != metadata.ResourceVersion)
                        {
                            calendarEvent.RemoteVersionId = metadata.ResourceVersion;
                            Logger.LogInfo($"ServerDatasetService: Event ID {componentId} in folder {folderId} has new ETag: {metadata.ResourceVersion}");
                            updateInDatabase = true;
                        }
                        if (updateInDatabase)
                        {
                            // Each changed event is written with its own Update call; an event
                            // whose RemoteId and ETag both match is not written.
                            DbContext.Events.Update([calendarEvent]);
                            modified = true;
                        }
                    }
                    else if (!calendarEvent.SyncFlag.HasFlag(SyncFlag.Created))
                    {
                        // Reached only for events missing from the metadata that do not carry
                        // SyncFlag.Created; events with that flag are kept.
                        Logger.LogWarn($"ServerDatasetService: Event with component ID: {calendarEvent.ComponentIdentifier} and recurrenceId: {calendarEvent.RecurrenceId} and subject {calendarEvent.Summary} was not retrieved from the server. It will be deleted!");
                        DbContext.Events.Delete(calendarEvent);
                        modified = true;
                    }
                }

                // Deletes also set modified, so a pass that only deletes is committed as well.
                if (modified)
                {
                    transaction.Commit();
                }
            }

            return modified;
        }

        /// <summary>
        /// Clears syncFlag on every event of the component in the folder that has it, and returns
        /// true if at least one event was written.
        /// </summary>
        public bool TryClearFlag(string componentId, ulong folderId, SyncFlag syncFlag)
        {
            bool modified = false;
            using var transaction = DbContext.BeginTransaction();

            var calendarEvents = DatasetProvider.GetByComponentIdAndFolder(componentId, folderId);
            if (calendarEvents is not null)
            {
                foreach (CalendarEvent calendarEvent in calendarEvents)
                {
                    // HasFlag needs every bit of syncFlag to be set; if syncFlag is zero, HasFlag
                    // is true for every event, so each event goes through this branch.
                    if (calendarEvent.SyncFlag.HasFlag(syncFlag))
                    {
                        // Kept only so the log line can show the value before and after.
                        var oldSyncFlag = calendarEvent.SyncFlag;

                        calendarEvent.ClearSyncFlags(syncFlag);
                        Logger.LogInfo(
                            $"ServerDatasetService: Changed SyncFlag. new: {calendarEvent.SyncFlag}, old: {oldSyncFlag} of Event ID {componentId} in folder {folderId} with RemoteId: {calendarEvent.RemoteId}");

                        // Writes back only the events whose flag was cleared.
                        DbContext.Events.Update([calendarEvent]);
                        modified = true;
                    }
                }

                // Commits only when at least one event was written; otherwise the transaction is
                // disposed without Commit.
                if (modified)
                {
                    transaction.Commit();
                }
            }

            return modified;
        }
    }
}
