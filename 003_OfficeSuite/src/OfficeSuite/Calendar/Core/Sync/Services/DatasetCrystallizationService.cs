/*
 * Summarises the client-to-server changes pending in an event dataset. Child events are sorted by
 * their own sync flags into removed, new or updated. Attendees within an event are sorted the same
 * way through a per-event builder. The root event, when present, always goes through the
 * per-attendee path. A final state is formed later from a summary plus removed occurrence ids.
 */
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Sync.Services
{
    internal class DatasetCrystallizationService : IDatasetCrystallizationService
    {
        /// <summary>
        /// HasFlag with a combined mask needs every bit set, so an attendee flagged LocalFlag
        /// without C2S is not reported at all.
        /// </summary>
        private CalendarEventCrystallizedState GetEventCrystallizedState(CalendarEvent calendarEvent)
        {
            CalendarEventCrystallizedStateBuilder eventStateBuilder =
                    new CalendarEventCrystallizedStateBuilder(calendarEvent);

            if (calendarEvent.SyncFlag.HasFlag(SyncFlag.Updated | SyncFlag.C2S))
            {
                eventStateBuilder.SetHasChanges();
            }

            // Attendees whose email matches the organizer's are skipped, so the organizer's own
            // row never shows up as a change here.
            IEnumerable<CalendarAttendee> attendees = calendarEvent.Attendees.Where(a =>
                !a.EmailEquals(calendarEvent.GetOrganizerEmail()));

            foreach (CalendarAttendee attendee in attendees)
            {
                // The checks run in this order, so an attendee carrying C2S with both LocalFlag
                // and Deleted is reported as new, not removed.
                if (attendee.SyncFlag.HasFlag(SyncFlag.LocalFlag | SyncFlag.C2S))
                {
                    eventStateBuilder.AddNew(attendee);
                }
                else if (attendee.SyncFlag.HasFlag(SyncFlag.Updated | SyncFlag.C2S))
                {
                    eventStateBuilder.AddUpdated(attendee);
                }
                else if (attendee.SyncFlag.HasFlag(SyncFlag.Deleted | SyncFlag.C2S))
                {
                    eventStateBuilder.AddRemoved(attendee);
                }
            }

            return eventStateBuilder.Build();
        }

        public DatasetCrystallizedState GetCrystallizedState(EventDataset dataset)
        {
            if (dataset == null)
            {
                throw new ArgumentNullException(nameof(dataset));
            }

            DatasetCrystallizedStateBuilder crystallizedStateBuilder = new DatasetCrystallizedStateBuilder();
            // The root is added even when it has no pending changes, unlike children, which are
            // added only when something changed.
            if (dataset.HasRoot)
            {
                // Root event
                CalendarEventCrystallizedState eventState = GetEventCrystallizedState(dataset.Root);
                crystallizedStateBuilder.SetRoot(eventState);
            }

            foreach (CalendarEvent calendarEvent in dataset.Children)
            {
                // Deletion is tested first, so a child flagged both new and deleted counts as
                // removed, and all of its attendees are reported removed whatever their own flags.
                if (calendarEvent.SyncFlag.HasFlag(SyncFlag.C2S | SyncFlag.Deleted))
                {
                    // Removed event
                    CalendarEventCrystallizedStateBuilder eventStateBuilder =
                        new CalendarEventCrystallizedStateBuilder(calendarEvent);

                    calendarEvent.Attendees.ForEach(a => eventStateBuilder.AddRemoved(a));

                    crystallizedStateBuilder.AddRemoved(eventStateBuilder.Build());
                }
                else if (calendarEvent.SyncFlag.HasFlag(SyncFlag.C2S | SyncFlag.LocalFlag))
                {
                    // New event
                    CalendarEventCrystallizedStateBuilder eventStateBuilder =
                        new CalendarEventCrystallizedStateBuilder(calendarEvent);

                    // Every attendee of a new event counts as new, including the organizer, whom
                    // the per-attendee path leaves out.
                    calendarEvent.Attendees.ForEach(a => eventStateBuilder.AddNew(a));

                    crystallizedStateBuilder.AddNew(eventStateBuilder.Build());
                }
                else if (calendarEvent.SyncFlag.HasFlag(SyncFlag.C2S | SyncFlag.Updated) ||
                    calendarEvent.Attendees.Any(a => a.SyncFlag.HasFlag(SyncFlag.C2S | SyncFlag.Updated) ||
                    a.SyncFlag.HasFlag(SyncFlag.C2S | SyncFlag.LocalFlag) ||
                    a.SyncFlag.HasFlag(SyncFlag.C2S | SyncFlag.Deleted)))
                {
                    // Updated event
                    crystallizedStateBuilder.AddUpdated(GetEventCrystallizedState(calendarEvent));
                }
            }

            return crystallizedStateBuilder.Build();
        }

        /// <summary>
        /// Does no work of its own; the constructor combines the summary with the removed
        /// occurrence ids.
        /// </summary>
        public DatasetCrystallizedState GetFinalCrystallizedState(DatasetCrystallizedState crystallizedState, IEnumerable<long> removedOccurrences)
        {
            return new DatasetCrystallizedState(crystallizedState, removedOccurrences);
        }
    }
}
