/*
 * Groups one calendar item's stored events into a single root event (RecurrenceId 0) and its
 * per-occurrence children. As children are added or removed, it keeps the root's overridden and
 * deleted recurrence-id lists in step. The constructor checks that all events share one component
 * identifier and folder, then splits them into root and children. AddEvent, AddOccurrence,
 * CreateOccurrence and UpdateOccurrence build or overwrite copies through the protected Copy
 * helpers, which move recurrence, general and protocol fields as separate groups. Events, the
 * enumerator and ForEach all yield the root first, then the children in stored order, and the
 * identity properties read from that first event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Storage.Collections;

namespace OfficeSuite.Calendar.Storage.Data
{
    public class EventDataset : IEnumerable<CalendarEvent>
    {
        /// <summary>
        /// Backing list for Children; the Children setter replaces it with a new list built from
        /// the given value, while AddEvent, RemoveEvent and ClearChildren change it in place.
        /// </summary>
        private List<CalendarEvent> children = new List<CalendarEvent>();
        
        /// <summary>
        /// Leaves the dataset empty, with no root and no children, for derived types that fill Root
        /// and Children themselves.
        /// </summary>
        protected EventDataset(){}
        
        public EventDataset(IReadOnlyList<CalendarEvent> calendarEvents)
        {
            if (calendarEvents == null)
            {
                throw new ArgumentNullException(nameof(calendarEvents));
            }

            // Every event is compared with the first one's identifier; an empty list passes both
            // checks and leaves the dataset with no root and no children.
            var componentId = calendarEvents.Select(c => c.ComponentIdentifier).FirstOrDefault();
            if (calendarEvents.Any(e => e.ComponentIdentifier != componentId))
            {
                throw new InvalidOperationException("calendarEvents contains events with different componentIds");
            }
            
            var folderId = calendarEvents.Select(c => c.FolderId).FirstOrDefault();
            if (calendarEvents.Any(e => e.FolderId != folderId))
            {
                throw new InvalidOperationException("calendarEvents contains events with different folderIds");
            }
            
            // Procesar eventos y recurrencias
            if (calendarEvents.Any())
            {
                // Only one event may have RecurrenceId 0; with none, SingleOrDefault gives null
                // and every event becomes a child.
                if (calendarEvents.Count(e => e.RecurrenceId == 0) > 1)
                {
                    throw new InvalidOperationException("Dataset contains more than one Root events");
                }

                var mainEventMetadata = calendarEvents.SingleOrDefault(c => c.RecurrenceId == 0);
                // This local shadows the field; assigning through Children then copies the result
                // into a new backing list.
                var children = calendarEvents.Where(c => c != mainEventMetadata);
                Root = mainEventMetadata;
                Children = children.ToList();
            }
        }

        public IReadOnlyList<CalendarEvent> Children
        {
            get => children;
            protected set => children = new List<CalendarEvent>(value);
        }

        public CalendarEvent Root { get; protected set; }

        public bool HasRoot => Root != null;

        /// <summary>
        /// Builds a new list on each read, so adding to it does not change the dataset; a root plus
        /// two children gives three items, root first.
        /// </summary>
        public IReadOnlyList<CalendarEvent> Events
        {
            get
            {
                var events = new List<CalendarEvent>();
                if (HasRoot)
                {
                    events.Add(Root);
                }
                
                events.AddRange(Children);
                return events;
            }
        }
        
        /// <summary>
        /// This and the next three properties read the first item of Events, so the root's value
        /// wins when there is one; with no events they give null, or 0 for FolderId.
        /// </summary>
        public string RemoteId => Events.Select(e => e.RemoteId).FirstOrDefault();
        
        public string ComponentIdentifier => Events.Select(e => e.ComponentIdentifier).FirstOrDefault();
        
        public ulong FolderId => Events.Select(e => e.FolderId).FirstOrDefault();

        public string VersionIdentifier => Events.Select(e => e.RemoteVersionId).FirstOrDefault();

        /// <summary>
        /// Only the root's type decides, so a dataset holding only children is never a recurrence.
        /// </summary>
        public bool IsRecurrence => HasRoot && Root.RecurrenceType == EventRecurrenceType.Recurring;

        /// <summary>
        /// CopyTo moves all three field groups, then each attendee and reminder not flagged Deleted
        /// gets a fresh object, so the copy shares none of those objects with the source. SyncFlag
        /// is not among the copied fields, so the copy keeps whatever a new CalendarEvent starts
        /// with.
        /// </summary>
        private CalendarEvent CopyEvent(CalendarEvent calendarEvent)
        {
            var copy = new CalendarEvent();
            CopyTo(calendarEvent, copy, includeProtocolInfo: true);

            // Clonar todos los colecciones
            foreach (var attendee in calendarEvent.Attendees.Where(x => !x.SyncFlag.HasFlag(SyncFlag.Deleted)))
            {
                var clonedAttendee = new CalendarAttendee();
                attendee.CopyTo(clonedAttendee);
                copy.Attendees.Add(clonedAttendee);
            }

            foreach (var reminder in calendarEvent.Reminders.Where(x => !x.SyncFlag.HasFlag(SyncFlag.Deleted)))
            {
                var clonedReminder = new CalendarReminder();
                reminder.CopyTo(clonedReminder);
                copy.Reminders.Add(clonedReminder);
            }

            return copy;
        }
    
        /// <summary>
        /// Leaves out events flagged Deleted, and passing the copies through the constructor runs
        /// its component, folder and single-root checks again.
        /// </summary>
        public EventDataset Copy()
        {
            return new EventDataset(
                Events.Where(x => !x.SyncFlag.HasFlag(SyncFlag.Deleted))
                    .Select(e => CopyEvent(e))
                    .ToList()
            );
        }

        /// <summary>
        /// Unlike Copy, keeps deleted events and relies on each event's ICacheItem.Clone for what
        /// gets duplicated.
        /// </summary>
        public EventDataset Clone()
        {
            return new EventDataset(Events.Select(e => (CalendarEvent)((ICacheItem)e).Clone()).ToList());
        }

        /// <summary>
        /// Recurrence fields go first, then general fields; with includeProtocolInfo false, the
        /// destination's remote id, version and component fields stay as they were.
        /// </summary>
        public void CopyTo(CalendarEvent source, CalendarEvent destination, bool includeProtocolInfo)
        {
            CopyRecurrenceMetadata(destination, source);
            CopyEventMetadata(destination, source);
            if (includeProtocolInfo)
            {
                CopyProtocolInfo(destination, source);
            }
        }
        
        /// <summary>
        /// Leaves the destination's RecurrenceType, RecurrenceId and rule fields untouched, so
        /// CreateOccurrence can set its own afterwards.
        /// </summary>
        public void CopyWithoutRecurrence(CalendarEvent source, CalendarEvent destination)
        {
            CopyEventMetadata(destination, source);
            CopyProtocolInfo(destination, source);
        }

        /// <summary>
        /// Stores a field copy of the argument, not the argument itself, and returns that copy.
        /// Attendees, reminders and SyncFlag are not carried over here; AddOccurrence adds them
        /// afterwards.
        /// </summary>
        public CalendarEvent AddEvent(CalendarEvent calendarEvent)
        {
            if (calendarEvent == null)
            {
                throw new ArgumentNullException(nameof(calendarEvent));
            }

            var copy = new CalendarEvent();
            CopyTo(calendarEvent, copy, includeProtocolInfo: true);
            
            if (calendarEvent.RecurrenceId == 0)
            {
                if (HasRoot)
                {
                    throw new InvalidOperationException("Dataset already has a root event");
                }
                Root = copy;
            }
            else
            {
                // A second child with a RecurrenceId already in use is rejected before anything
                // changes.
                if (children.Any(c => c.RecurrenceId == calendarEvent.RecurrenceId))
                {
                    throw new InvalidOperationException($"Dataset already has a child event with recurrenceId = {calendarEvent.RecurrenceId}");
                }

                // The root records each overridden occurrence: adding a child with RecurrenceId
                // 5000 appends 5000 to the root's serialized OverridenRecurrenceIds. A child added
                // while there is no root is not recorded this way.
                if (HasRoot)
                {
                    var overridenRecurrenceIds = (SingleColumnLongCollection)Root.OverridenRecurrenceIds;
                    overridenRecurrenceIds.Add(copy.RecurrenceId);
                    Root.OverridenRecurrenceIds = overridenRecurrenceIds.SerializedValue;
                }
                
                children.Add(copy);
            }

            return copy;
        }
        
        /// <summary>
        /// Needs a root, since every value is read from it, and the result is not added to the
        /// dataset. recurrenceId is used directly as the start, in the same units as StartDate: a
        /// root from 1000 to 1600 with recurrenceId 5000 gives an occurrence from 5000 to 5600.
        /// </summary>
        public CalendarEvent CreateOccurrence(long recurrenceId, bool childrenShareRootRemoteId)
        {
            var occurrence = new CalendarEvent();
            // The lines below clear the server version and drop the remote id unless children
            // share the root's. They also mark the copy as an unsynced occurrence with sequence 0
            // and a UTC recurrence-id zone.
            CopyWithoutRecurrence(Root, occurrence);
            occurrence.RemoteVersionId = null;
            if (!childrenShareRootRemoteId)
            {
                occurrence.RemoteId = null;
            }
            occurrence.SyncFlag = SyncFlag.None;
            
            occurrence.RecurrenceId = recurrenceId;
            occurrence.RecurrenceIdTimeZoneId = TimeZoneInfo.Utc.Id;
            occurrence.RecurrenceType = EventRecurrenceType.Occurrence;
            occurrence.ComponentSequence = 0;
            
            // Clonar attendees y reminders
            foreach (var attendee in Root.Attendees.Where(a => !a.SyncFlag.HasFlag(SyncFlag.Deleted)))
            {
                var clonedAttendee = new CalendarAttendee();
                attendee.CopyTo(clonedAttendee);
                occurrence.Attendees.Add(clonedAttendee);
            }
            
            foreach (var reminder in Root.Reminders.Where(a => !a.SyncFlag.HasFlag(SyncFlag.Deleted)))
            {
                var clonedReminder = new CalendarReminder();
                reminder.CopyTo(clonedReminder);
                occurrence.Reminders.Add(clonedReminder);
            }
           
            var duration = Root.EndDate - Root.StartDate;
            occurrence.StartDate = recurrenceId;
            occurrence.EndDate = recurrenceId + duration;
            
            return occurrence;
        }
        
        /// <summary>
        /// occurrence must be one of the stored children, matched with ==. Every field is
        /// overwritten from updatedOccurrence, including SyncFlag. The attendee and reminder lists
        /// are replaced with fresh copies of all of updatedOccurrence's, deleted ones included.
        /// </summary>
        public void UpdateOccurrence(CalendarEvent occurrence, CalendarEvent updatedOccurrence)
        {
            if (!Children.Any(c => c == occurrence))
            {
                throw new InvalidOperationException("Children not found in occurrence");
            }
            
            CopyTo(updatedOccurrence, occurrence, true);
            occurrence.SyncFlag = updatedOccurrence.SyncFlag;
            occurrence.Attendees.Clear();
            foreach (var attendee in updatedOccurrence.Attendees)
            {
                var clonedAttendee = new CalendarAttendee();
                attendee.CopyTo(clonedAttendee);
                occurrence.Attendees.Add(clonedAttendee);
            }
            occurrence.Reminders.Clear();
            foreach (var reminder in updatedOccurrence.Reminders)
            {
                var clonedReminder = new CalendarReminder();
                reminder.CopyTo(clonedReminder);
                occurrence.Reminders.Add(clonedReminder);
            }
        }
        
        /// <summary>
        /// Goes through AddEvent, so the same root and duplicate checks apply and the root's
        /// override list is updated. It then copies SyncFlag and every attendee and reminder,
        /// deleted ones included, onto the stored copy.
        /// </summary>
        public void AddOccurrence(CalendarEvent occurrence)
        {
            var calendarEvent = AddEvent(occurrence);
            calendarEvent.SyncFlag = occurrence.SyncFlag;
            // Clonar attendees y reminders
            foreach (var attendee in occurrence.Attendees)
            {
                var clonedAttendee = new CalendarAttendee();
                attendee.CopyTo(clonedAttendee);
                calendarEvent.Attendees.Add(clonedAttendee);
            }
            
            foreach (var reminder in occurrence.Reminders)
            {
                var clonedReminder = new CalendarReminder();
                reminder.CopyTo(clonedReminder);
                calendarEvent.Reminders.Add(clonedReminder);
            }

            // A child takes the root's WeekStart in place of the one it arrived with.
            if (HasRoot)
            {
                calendarEvent.WeekStart = Root.WeekStart;
            }
        }

        /// <summary>
        /// Any event with RecurrenceId 0 clears Root and returns true without being compared to the
        /// current root; the children are kept.
        /// </summary>
        public virtual bool RemoveEvent(CalendarEvent child)
        {
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }

            // Main event
            if (child.RecurrenceId == 0)
            {
                Root = null;
                return true;
            }

            // For a child, the root drops its RecurrenceId from the overridden list, which is
            // stored as null once empty, and adds it to the deleted occurrences. These root
            // updates happen before the list removal, which returns false if the child was not
            // stored.
            if (HasRoot)
            {
                // Update overridden info
                var overridenRecurrenceIds = (SingleColumnLongCollection)Root.OverridenRecurrenceIds;
                overridenRecurrenceIds.Remove(child.RecurrenceId);
                if (overridenRecurrenceIds.Count > 0)
                {
                    Root.OverridenRecurrenceIds = overridenRecurrenceIds.SerializedValue;
                }
                else
                {
                    Root.OverridenRecurrenceIds = null;
                }
                
                var deletedOccurrences = (SingleColumnLongCollection)Root.DeletedOcurrences;
                deletedOccurrences.Add(child.RecurrenceId);
                Root.DeletedOcurrences = deletedOccurrences.SerializedValue;
            }
            
            return children.Remove(child);
        }
        
        /// <summary>
        /// Empties the children and clears the root's overridden list, but the root's deleted
        /// occurrences stay as they are.
        /// </summary>
        public void ClearChildren()
        {
            children.Clear();
            if (Root != null)
            {
                Root.OverridenRecurrenceIds = null;
            }
        }

        /// <summary>
        /// Checks each event, then its attendees and reminders, and stops at the first match; an
        /// empty dataset gives false.
        /// </summary>
        public bool HasSyncFlag(SyncFlag syncFlag)
        {
            var hasSyncFlag = false;
            foreach (var calendarEvent in this)
            {
                if (calendarEvent.SyncFlag.HasFlag(syncFlag))
                {
                    hasSyncFlag = true;
                    break;
                }

                if (calendarEvent.Attendees.Any(a => a.SyncFlag.HasFlag(syncFlag)))
                {
                    hasSyncFlag = true;
                    break;
                }

                if (calendarEvent.Reminders.Any(r => r.SyncFlag.HasFlag(syncFlag)))
                {
                    hasSyncFlag = true;
                    break;
                }
            }

            return hasSyncFlag;
        }
        
        /// <summary>
        /// Resets status on every event, attendee and reminder, root first, including items flagged
        /// Deleted.
        /// </summary>
        public void ResetSyncStatus()
        {
            Events.ForEach(e =>
            {
                e.ResetSyncStatus();
                e.Attendees.ForEach(a => a.ResetSyncStatus());
                e.Reminders.ForEach(r => r.ResetSyncStatus());
            });
        }

        /// <summary>
        /// Walks the live root and Children without building a list, unlike Events; DebuggerHidden
        /// keeps the debugger from stepping into it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [DebuggerHidden]
        public void ForEach(Action<CalendarEvent> e)
        {
            // Root child
            if (HasRoot)
            {
                e.Invoke(Root);
            }
            
            foreach (var child in Children)
            {
                e.Invoke(child);
            }
        }

        /// <summary>
        /// Iterates lazily over the live children list, so adding or removing children during a
        /// foreach over the dataset makes the List enumerator throw.
        /// </summary>
        public IEnumerator<CalendarEvent> GetEnumerator()
        {
            // Root child
            if (HasRoot)
            {
                yield return Root;
            }
            
            foreach (var child in Children)
            {
                yield return child;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Covers the general, scheduling, online-meeting and organizer fields by plain assignment,
        /// with no nested copying.
        /// </summary>
        protected void CopyEventMetadata(CalendarEvent destinationEvent, CalendarEvent source)
        {
            destinationEvent.FolderId = source.FolderId;
            destinationEvent.StartDate = source.StartDate;
            destinationEvent.StartDateTimeZoneId = source.StartDateTimeZoneId;
            destinationEvent.EndDate = source.EndDate;
            destinationEvent.EndDateTimeZoneId = source.EndDateTimeZoneId;
            destinationEvent.Summary = source.Summary;
            destinationEvent.Description = source.Description;
            destinationEvent.Location = source.Location;
            destinationEvent.Categories = source.Categories;
            destinationEvent.ScheduleType = source.ScheduleType;
            destinationEvent.Transparency = source.Transparency;
            destinationEvent.IntendedTransparency = source.IntendedTransparency;
            destinationEvent.EventStatus = source.EventStatus;
            destinationEvent.Priority = source.Priority;
            destinationEvent.OnlineMeetingJoinUrl = source.OnlineMeetingJoinUrl;
            destinationEvent.OnlineMeetingProperties = source.OnlineMeetingProperties;
            destinationEvent.OnlineMeetingUpdateUrl = source.OnlineMeetingUpdateUrl;
            destinationEvent.OnlineMeetingConfLink = source.OnlineMeetingConfLink;
            destinationEvent.OrganizerDisplayName = source.OrganizerDisplayName;
            destinationEvent.OrganizerAddress = source.OrganizerAddress;
        }
        
        /// <summary>
        /// Besides the rule fields, this carries RecurrenceId and the root's deleted and overridden
        /// id lists, so a copy keeps its place in the series.
        /// </summary>
        protected void CopyRecurrenceMetadata(CalendarEvent destinationEvent, CalendarEvent source)
        {
            destinationEvent.RecurrenceType = source.RecurrenceType;
            destinationEvent.Until = source.Until;
            destinationEvent.RecurrenceCount = source.RecurrenceCount;
            destinationEvent.RecurrenceInterval = source.RecurrenceInterval;
            destinationEvent.BySecond = source.BySecond;
            destinationEvent.ByMinute = source.ByMinute;
            destinationEvent.ByHour = source.ByHour;
            destinationEvent.ByDay = source.ByDay;
            destinationEvent.ByMonthDay = source.ByMonthDay;
            destinationEvent.ByYearDay = source.ByYearDay;
            destinationEvent.ByWeekNo = source.ByWeekNo;
            destinationEvent.ByMonth = source.ByMonth;
            destinationEvent.BySetPos = source.BySetPos;
            destinationEvent.WeekStart = source.WeekStart;
            destinationEvent.RecurrenceId = source.RecurrenceId;
            destinationEvent.RecurrenceIdTimeZoneId = source.RecurrenceIdTimeZoneId;
            destinationEvent.DeletedOcurrences = source.DeletedOcurrences;
            destinationEvent.OverridenRecurrenceIds = source.OverridenRecurrenceIds;
            destinationEvent.Duration = source.Duration;
            destinationEvent.Frequency = source.Frequency;
        }

        /// <summary>
        /// Carries server-side identity and versioning; CreateOccurrence clears part of it
        /// afterwards.
        /// </summary>
        protected void CopyProtocolInfo(CalendarEvent destinationEvent, CalendarEvent source)
        {
            destinationEvent.RemoteId  = source.RemoteId;
            destinationEvent.RemoteVersionId = source.RemoteVersionId;
            destinationEvent.ComponentIdentifier = source.ComponentIdentifier;
            destinationEvent.ComponentSequence = source.ComponentSequence;
            destinationEvent.ComponentLastModified = source.ComponentLastModified;
        }
    }
}
