/*
 * Loads, saves, updates and deletes event datasets in the account database and reports each write
 * to an observer; a dataset holds a Root and Children, built from events that share a
 * UniqueIdentifier. Reads open a read-only context, select events by identifier and, through
 * LoadDataset, attach attendees and reminders as the caller's DataSetOptionsBuilder callback asks.
 * Save, Update and UpdateEvents work inside one transaction and call OnNext only after Commit,
 * while Delete issues a single bulk delete and then notifies. Attendee and reminder rows are tied
 * to their event by EventId, which the save and update helpers set from the owning event's Id.
 */
using NodaTime;
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Events;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Storage;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Storage.Enums;

namespace OfficeSuite.Calendar.Core.Services
{
    public class EventDatasetUtils : IEventDatasetUtils
    {
        private readonly IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory;

        /// <summary>
        /// Receives a Create, Update or Delete notice after a write finishes; an exception escaping
        /// the write skips the notice.
        /// </summary>
        private readonly IObserver<EventDatasetArgs> eventsObserver;

        private readonly ILogger logger;

        public EventDatasetUtils(IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory,
            IObserver<EventDatasetArgs> eventsObserver,
            ILogger logger)
        {
            this.accountDbContextFactory = accountDbContextFactory;
            this.eventsObserver = eventsObserver;
            this.logger = logger;
        }

        /// <summary>
        /// Changes the given events in place: each one gets its own Attendees and Reminders query
        /// when the flag asks, so two events with both flags set cost four queries. The context
        /// must still be open, and with both flags false the events are wrapped untouched.
        /// </summary>
        private EventDataset LoadDataset(CalendarAccountDbContext context, List<CalendarEvent> events, DataSetOptions options)
        {
            if (options.IncludeAttendees || options.IncludeReminders)
            {
                foreach (var calendarEvent in events)
                {
                    if (options.IncludeAttendees)
                    {
                        calendarEvent.Attendees = context.Attendees.Where(a => a.EventId == calendarEvent.Id).ToList();
                    }

                    if (options.IncludeReminders)
                    {
                        calendarEvent.Reminders = context.Reminders.Where(r => r.EventId == calendarEvent.Id).ToList();
                    }
                }
            }

            return new EventDataset(events);
        }

        /// <summary>
        /// A null or empty identifier returns null without opening a context; an identifier with no
        /// stored events passes an empty list to EventDataset.
        /// </summary>
        public EventDataset GetDataset(string uniqueIdentifier, Action<DataSetOptionsBuilder> options = null)
        {
            EventDataset result = null;

            if (!string.IsNullOrEmpty(uniqueIdentifier))
            {
                var optionsBuilder = new DataSetOptionsBuilder();
                options?.Invoke(optionsBuilder);

                var datasetOptions = optionsBuilder.Build();

                using (var context = this.accountDbContextFactory.CreateReadOnly())
                {
                    var events = context.Events.Where(e => e.UniqueIdentifier == uniqueIdentifier).ToList();

                    result = this.LoadDataset(context, events, datasetOptions);
                }
            }

            return result;
        }

        /// <summary>
        /// Opens one context only to turn the Id into a UniqueIdentifier, then delegates to the
        /// string overload, which opens a second.
        /// </summary>
        public EventDataset GetDataset(int eventId, Action<DataSetOptionsBuilder> options = null)
        {
            var serverOptions = new DataSetOptionsBuilder();
            options?.Invoke(serverOptions);

            var datasetOptions = serverOptions.Build();
            string uniqueId = string.Empty;
            using (var context = this.accountDbContextFactory.CreateReadOnly())
            {
                // FirstOrDefault yields null when no event has this Id, so the string overload
                // returns null.
                uniqueId = context.Events.Where(e => e.Id == eventId)
                    .Select(e => e.UniqueIdentifier)
                    .FirstOrDefault();
            }

            return this.GetDataset(uniqueId, options);
        }

        public IReadOnlyList<EventDataset> GetDatasets(IEnumerable<string> uniqueIdentifiers, Action<DataSetOptionsBuilder> options = null)
        {
            List<EventDataset> result = new List<EventDataset>();
            // An empty sequence returns an empty list without touching the database.
            if (uniqueIdentifiers.Count() > 0)
            {
                var optionsBuilder = new DataSetOptionsBuilder();
                options?.Invoke(optionsBuilder);

                var datasetOptions = optionsBuilder.Build();

                using (var context = this.accountDbContextFactory.CreateReadOnly())
                {
                    // Rows are loaded before grouping, so GroupBy runs in memory and yields one
                    // dataset per identifier that has events; identifiers with none are absent, so
                    // the result can be shorter than the input. The trailing ToList forces
                    // LoadDataset to run while the context is still open, since Select alone is
                    // deferred.
                    result = context.Events.Where(e => uniqueIdentifiers.Contains(e.UniqueIdentifier))
                        .ToList()
                        .GroupBy(e => e.UniqueIdentifier)
                        .Select(eg => this.LoadDataset(context, eg.ToList(), datasetOptions)).ToList();
                }
            }

            return result;
        }

        /// <summary>
        /// Inserts the root and then each child, each followed by its attendees and reminders, in
        /// one transaction; an exception before Commit leaves it uncommitted and sends no Create
        /// notice.
        /// </summary>
        public void Save(EventDataset eventDataset)
        {
            using (var storageContext = this.accountDbContextFactory.Create())
            {
                using (var dbTransaction = storageContext.BeginTransaction())
                {
                    // Ticks are 100-nanosecond units of UTC time, read separately per event, so
                    // the root and children can carry slightly different stamps.
                    eventDataset.Root.ComponentLastModified = DateTime.UtcNow.Ticks;
                    storageContext.Events.Insert(eventDataset.Root);
                    this.SaveAttendees(eventDataset.Root, storageContext);
                    this.SaveReminders(eventDataset.Root, storageContext);

                    foreach (var child in eventDataset.Children)
                    {
                        child.ComponentLastModified = DateTime.UtcNow.Ticks;
                        storageContext.Events.Insert(child);
                        this.SaveAttendees(child, storageContext);
                        this.SaveReminders(child, storageContext);
                    }

                    dbTransaction.Commit();
                }
            }

            this.eventsObserver.OnNext(new EventDatasetArgs
            {
                EventType = EventDatasetArgsType.Create,
                EventDataset = eventDataset
            });
        }

        /// <summary>
        /// Runs after the event's Insert, so each attendee is linked with the Id the event holds at
        /// that point; the caller's attendee objects are changed and inserted directly.
        /// </summary>
        private void SaveAttendees(CalendarEvent calendarEvent, CalendarAccountDbContext storageContext)
        {
            foreach (var attendee in calendarEvent.Attendees)
            {
                attendee.EventId = calendarEvent.Id;
                storageContext.Attendees.Insert(attendee);
            }
        }

        /// <summary>
        /// Same linking as SaveAttendees, applied to reminders.
        /// </summary>
        private void SaveReminders(CalendarEvent calendarEvent, CalendarAccountDbContext storageContext)
        {
            foreach (var reminder in calendarEvent.Reminders)
            {
                reminder.EventId = calendarEvent.Id;
                storageContext.Reminders.Insert(reminder);
            }
        }

        /// <summary>
        /// Overwrites stored data with the updated dataset regardless of any local change made
        /// since the original was loaded.
        /// </summary>
        public void Update(EventDataset originalDataset, EventDataset updatedDataset, OfficeSuite.Organizer.Common.Enums.SyncFlag syncFlag)
        {
            this.Update(originalDataset, updatedDataset, syncFlag, false);
        }

        /// <summary>
        /// Applies the update only if the stored root's LocalVersion still equals the original's.
        /// </summary>
        public void UpdateIfUnchanged(EventDataset originalDataset, EventDataset updatedDataset, OfficeSuite.Organizer.Common.Enums.SyncFlag syncFlag)
        {
            this.Update(originalDataset, updatedDataset, syncFlag, true);
        }

        /// <summary>
        /// Writes the updated dataset's values onto the original dataset's entities, which keep
        /// their Ids, then reconciles children by RecurrenceId, all in one transaction.
        /// </summary>
        private void Update(EventDataset originalDataset, EventDataset updatedDataset, OfficeSuite.Organizer.Common.Enums.SyncFlag syncFlag, bool updateIfUnchanged = false)
        {
            using (var storageContext = this.accountDbContextFactory.Create())
            {
                using (var dbTransaction = storageContext.BeginTransaction())
                {
                    if (updateIfUnchanged)
                    {
                        // Read through the writing context, so the version check and the writes
                        // share the transaction.
                        var currentRoot = storageContext.Events.Where(e => e.Id == originalDataset.Root.Id).FirstOrDefault();
                        if (currentRoot == null)
                        {
                            // Thrown before any write, so nothing is committed and no notice is
                            // sent.
                            throw new InvalidOperationException($"An event with Id {originalDataset.Root.Id} does not longer exist. Unable to update entity.");
                        }

                        // Example: the original was loaded with LocalVersion 3 while the stored
                        // row now holds 4; the method logs and returns, and leaving the using
                        // blocks without Commit writes nothing and sends no Update notice.
                        if (currentRoot.LocalVersion != originalDataset.Root.LocalVersion)
                        {
                            this.logger.Log($"Event {currentRoot.UniqueIdentifier} contains newer C2S updates. Skipping S2C changes.");
                            return;
                        }
                    }

                    originalDataset.Root.OverridenRecurrenceIds = updatedDataset.Root.OverridenRecurrenceIds;
                    originalDataset.Root.DeletedOcurrences = updatedDataset.Root.DeletedOcurrences;
                    updatedDataset.CopyTo(updatedDataset.Root, originalDataset.Root);
                    // Set after CopyTo, so these values win over anything CopyTo assigns to the
                    // same fields.
                    originalDataset.Root.ComponentLastModified = DateTime.UtcNow.Ticks;
                    originalDataset.Root.FolderId = updatedDataset.Root.FolderId;
                    originalDataset.Root.SyncFlag = syncFlag;
                    storageContext.Events.Update(originalDataset.Root);
                    this.UpdateAttendees(originalDataset.Root, updatedDataset.Root, storageContext);
                    this.UpdateReminders(originalDataset.Root, updatedDataset.Root, storageContext);

                    // Children pair up by RecurrenceId: original A, B against updated A, C deletes
                    // B, inserts C and updates A. This query is deferred and runs again at the
                    // Except below.
                    var removedChildren = originalDataset.Children.Where(c => !updatedDataset.Children.Any(oc => c.RecurrenceId == oc.RecurrenceId));

                    foreach (var removedEvent in removedChildren)
                    {
                        storageContext.Events.Delete(removedEvent);
                    }

                    var newChildren = updatedDataset.Children
                        .Where(c => !originalDataset.Children.Any(oc => c.RecurrenceId == oc.RecurrenceId))
                        .ToList();

                    // Materialised before new children are added to originalDataset; computed
                    // after, it would include them too and update rows just inserted.
                    var childrenToUpdate = originalDataset.Children.Except(removedChildren).ToList();

                    foreach (var newChild in newChildren)
                    {
                        // New children take the root's FolderId and the sync flag, and are added
                        // to originalDataset so the notified dataset holds them.
                        newChild.FolderId = updatedDataset.Root.FolderId;
                        newChild.SyncFlag = syncFlag;
                        newChild.ComponentLastModified = DateTime.UtcNow.Ticks;
                        originalDataset.AddChild(newChild);
                        storageContext.Events.Insert(newChild);
                        this.SaveAttendees(newChild, storageContext);
                        this.SaveReminders(newChild, storageContext);
                    }

                    foreach (var childToUpdate in childrenToUpdate)
                    {
                        // Single throws if the updated dataset has two children with this
                        // RecurrenceId, and the transaction is then left uncommitted.
                        var updatedChild = updatedDataset.Children.Single(c => c.RecurrenceId == childToUpdate.RecurrenceId);

                        updatedDataset.CopyTo(updatedChild, childToUpdate);
                        childToUpdate.SyncFlag = syncFlag;
                        childToUpdate.ComponentLastModified = DateTime.UtcNow.Ticks;

                        storageContext.Events.Update(childToUpdate);
                        this.UpdateAttendees(childToUpdate, updatedChild, storageContext);
                        this.UpdateReminders(childToUpdate, updatedChild, storageContext);
                    }

                    dbTransaction.Commit();
                }
            }

            // Carries originalDataset, which now holds the merged values and added children.
            this.eventsObserver.OnNext(new EventDatasetArgs
            {
                EventType = EventDatasetArgsType.Update,
                EventDataset = originalDataset
            });
        }

        /// <summary>
        /// Replaces rather than diffs: every stored attendee of the event is deleted, then each
        /// updated attendee is copied into a fresh CalendarAttendee linked to the original event's
        /// Id and added to both the table and the in-memory list.
        /// </summary>
        private void UpdateAttendees(CalendarEvent originalEvent, CalendarEvent updatedEvent, CalendarAccountDbContext storageContext)
        {
            storageContext.Attendees.Where(a => a.EventId == originalEvent.Id).Delete();
            originalEvent.Attendees.Clear();

            foreach (var updatedAttendee in updatedEvent.Attendees)
            {
                var attendee = new CalendarAttendee();
                attendee.EventId = originalEvent.Id;
                updatedAttendee.CopyTo(attendee);
                storageContext.Attendees.Insert(attendee);
                originalEvent.Attendees.Add(attendee);
            }
        }

        /// <summary>
        /// Same delete-and-recreate approach as UpdateAttendees, for reminders.
        /// </summary>
        private void UpdateReminders(CalendarEvent orginalEvent, CalendarEvent updatedEvent, CalendarAccountDbContext storageContext)
        {
            storageContext.Reminders.Where(a => a.EventId == orginalEvent.Id).Delete();
            orginalEvent.Reminders.Clear();

            foreach (var updatedReminder in updatedEvent.Reminders)
            {
                var reminder = new CalendarReminder();
                reminder.EventId = orginalEvent.Id;
                updatedReminder.CopyTo(reminder);
                storageContext.Reminders.Insert(reminder);
                orginalEvent.Reminders.Add(reminder);
            }
        }

        /// <summary>
        /// Collects the Ids first, then removes the matching Events rows with one bulk delete and
        /// no explicit transaction before sending the Delete notice.
        /// </summary>
        public void Delete(EventDataset eventDataset)
        {
            var idsToDelete = eventDataset.Events.Select(e => e.Id).ToList();

            using (var dbContext = this.accountDbContextFactory.Create())
            {
                dbContext.Events.Where(e => idsToDelete.Contains(e.Id)).Delete();
            }

            this.eventsObserver.OnNext(new EventDatasetArgs
            {
                EventType = EventDatasetArgsType.Delete,
                EventDataset = eventDataset
            });

        }

        /// <summary>
        /// Writes each event of the dataset as it stands, without touching attendees, reminders,
        /// timestamps or sync flags, in one transaction, then sends an Update notice for the same
        /// dataset.
        /// </summary>
        public void UpdateEvents(EventDataset eventDataset)
        {
            using (var storageContext = this.accountDbContextFactory.Create())
            {
                using (var dbTransaction = storageContext.BeginTransaction())
                {
                    eventDataset.ForEach(e => storageContext.Events.Update(e));

                    dbTransaction.Commit();
                }
            }

            this.eventsObserver.OnNext(new EventDatasetArgs
            {
                EventType = EventDatasetArgsType.Update,
                EventDataset = eventDataset
            });
        }
    }
}
