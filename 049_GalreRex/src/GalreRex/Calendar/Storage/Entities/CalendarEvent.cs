/*
 * Represents one calendar event as a set of column-backed values plus attendee and reminder
 * collections. It records which columns were written by setting a per-column bit in the inherited
 * modificationBits mask. Every public property getter calls VerifyPartialRead for its column.
 * Every setter calls OnBeforeSetterInvoked, sets the column's bit when the value changes or the
 * column is not yet loaded, and then calls ClearPartialReadFlag for a column that was unloaded.
 * Six tick-valued columns keep a UTC DateTime mirror that their setters and the internal
 * constructor refresh, two column masks answer whether synchronizable or rescheduling columns
 * changed, and the explicit ICacheItem.Clone copies the event along with its child items.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Entities
{
    /// <summary>
    /// ICacheItem.Clone is implemented explicitly, so a clone can only be requested through an
    /// ICacheItem reference. Each CalendarEventColumn value used below is cast to ulong and treated
    /// as a single bit, so the masks and modificationBits must stay within 64 columns.
    /// </summary>
    public class CalendarEvent : DataItem, ISynchronizableEntity, ICacheItem, IHasRemoteId, IHasReadOnlyRemoteId
    {
        /// <summary>
        /// Backing fields, one per CalendarEventColumn flag. The public properties wrap them with
        /// load checks and change tracking, while the internal constructor and Clone write them
        /// directly and set no modification bits.
        /// </summary>
        private string remoteId;
        private string remoteVersionId;
        private SyncFlag syncFlag;
        private ulong localVersion;
        private ulong folderId;
        /// <summary>
        /// Stored as DateTime ticks. CreationDate, StartDate, EndDate, Until, RecurrenceId and
        /// ComponentLastModified each have a matching DateTime property rebuilt from the ticks with
        /// DateTimeKind.Utc.
        /// </summary>
        private long creationDate;
        private long startDate;
        /// <summary>
        /// A null or empty value here, together with the same for endDateTimeZoneId, is what makes
        /// IsAllDay return true.
        /// </summary>
        private string startDateTimeZoneId;
        private long endDate;
        private string endDateTimeZoneId;
        private EventRecurrenceType recurrenceType;
        private string summary;
        private string description;
        private string location;
        private string categories;
        private EventScheduleType scheduleType;
        private EventTransparency transparency;
        private EventTransparency intendedTransparency;
        private ParticipationStatus eventStatus;
        private long duration;
        private RecurrenceFrequency frequency;
        private long until;
        private int recurrenceCount;
        private int recurrenceInterval;
        /// <summary>
        /// The recurrence rule parts are kept as plain strings. HasReschedulingChanges(other)
        /// compares them with string equality, so a null part and an empty part count as different.
        /// </summary>
        private string bySecond;
        private string byMinute;
        private string byHour;
        private string byDay;
        private string byMonthDay;
        private string byYearDay;
        private string byWeekNo;
        private string byMonth;
        private string bySetPos;
        private DayOfWeek weekStart;
        private long recurrenceId;
        private string recurrenceIdTimeZoneId;
        /// <summary>
        /// HasRemovedOccurrences reports whether this column's modification bit is set, not whether
        /// this string has any content.
        /// </summary>
        private string deletedOcurrences;
        private string overridenRecurrenceIds;
        private string componentIdentifier;
        private int componentSequence;
        private long componentLastModified;
        private string organizerDisplayName;
        private string organizerAddress;
        private string comment;
        private int priority;
        private string onlineMeetingJoinUrl;
        private string onlineMeetingProperties;
        private string onlineMeetingUpdateUrl;
        private string onlineMeetingConfLink;

        /// <summary>
        /// Only this public constructor creates the Attendees and Reminders collections. It leaves
        /// every column field at its default, so the DateTime mirrors stay default(DateTime) with
        /// Kind Unspecified until a date setter runs.
        /// </summary>
        public CalendarEvent()
        {
            // A DataItemCollection is used here, but Clone replaces the collections on the copy
            // with plain List instances.
            Attendees = new DataItemCollection<CalendarAttendee>();
            Reminders = new DataItemCollection<CalendarReminder>();
        }

        /// <summary>
        /// The internal setter lets the storage layer and Clone swap in another collection.
        /// AggregateLocalVersion and Clone enumerate this collection, so it must not be null when
        /// they run.
        /// </summary>
        public ICollection<CalendarAttendee> Attendees { get; internal set; }

        /// <summary>
        /// Enumerated by AggregateLocalVersion and Clone in the same way as Attendees, so it must
        /// hold a non-null collection before either one is used.
        /// </summary>
        public ICollection<CalendarReminder> Reminders { get; internal set; }

        /// <summary>
        /// The argument receives the old tick value from the setter, or 0 from the internal
        /// constructor, and is ignored. The mirror is rebuilt from the current value, which is read
        /// back through the CreationDate getter and so passes through VerifyPartialRead.
        /// </summary>
        private void OnCreationDatePropertyChanged(long _)
        {
            // The DateTime constructor throws ArgumentOutOfRangeException for ticks below 0 or
            // above DateTime.MaxValue.Ticks. By then the setter has already stored the field and
            // set the modification bit. A value of 0 gives DateTime.MinValue with Kind Utc.
            CreationDateTime = new DateTime(CreationDate, DateTimeKind.Utc);
        }

        /// <summary>
        /// Rebuilt only by OnCreationDatePropertyChanged, so it reflects the last value that
        /// reached the setter or the internal constructor, not a value written to the field in any
        /// other way.
        /// </summary>
        public DateTime CreationDateTime { get; private set; }

        /// <summary>
        /// Works the same way as the creation-date handler. For example, StartDate = 864000000000,
        /// one day of ticks, gives a StartDateTime one day after DateTime.MinValue, marked as UTC.
        /// </summary>
        private void OnStartDatePropertyChanged(long _)
        {
            StartDateTime = new DateTime(StartDate, DateTimeKind.Utc);
        }

        /// <summary>
        /// Treat this as read-only. Its private setter is used only by the start-date handler.
        /// </summary>
        public DateTime StartDateTime { get; private set; }

        /// <summary>
        /// Recomputes EndDateTime from EndDate. Like the other handlers, it throws if EndDate is
        /// outside the DateTime tick range.
        /// </summary>
        private void OnEndDatePropertyChanged(long _)
        {
            EndDateTime = new DateTime(EndDate, DateTimeKind.Utc);
        }

        /// <summary>
        /// Kept in step with EndDate by the EndDate setter and the internal constructor.
        /// </summary>
        public DateTime EndDateTime { get; private set; }

        /// <summary>
        /// Recomputes UntilDateTime from Until. Until is not part of ReschedulingProperties, so
        /// changing it is not seen by either HasReschedulingChanges overload.
        /// </summary>
        private void OnUntilPropertyChanged(long _)
        {
            UntilDateTime = new DateTime(Until, DateTimeKind.Utc);
        }

        /// <summary>
        /// Mirror of Until as a UTC DateTime. With the default constructor it stays
        /// default(DateTime) until Until is assigned.
        /// </summary>
        public DateTime UntilDateTime { get; private set; }

        /// <summary>
        /// Recomputes RecurrenceIdDateTime. The time zone in RecurrenceIdTimeZoneId is not applied,
        /// and the ticks are only labelled UTC.
        /// </summary>
        private void OnRecurrenceIdPropertyChanged(long _)
        {
            RecurrenceIdDateTime = new DateTime(RecurrenceId, DateTimeKind.Utc);
        }

        /// <summary>
        /// UTC-kind mirror of RecurrenceId, updated only through the RecurrenceId setter or the
        /// internal constructor.
        /// </summary>
        public DateTime RecurrenceIdDateTime { get; private set; }

        /// <summary>
        /// Recomputes ComponentLastModifiedDateTime from the tick value, in the same way as the
        /// other five date handlers.
        /// </summary>
        private void OnComponentLastModifiedPropertyChanged(long _)
        {
            ComponentLastModifiedDateTime = new DateTime(ComponentLastModified, DateTimeKind.Utc);
        }

        /// <summary>
        /// UTC-kind mirror of ComponentLastModified.
        /// </summary>
        public DateTime ComponentLastModifiedDateTime { get; private set; }

        /// <summary>
        /// Columns whose modification makes HasSynchronizationChanges true. It leaves out SyncFlag,
        /// LocalVersion, FolderId, IntendedTransparency, RecurrenceIdTimeZoneId, DeletedOcurrences,
        /// OverridenRecurrenceIds, OrganizerDisplayName and Comment. Calling SetSyncFlags or
        /// bumping LocalVersion on its own therefore does not count as a synchronization change.
        /// </summary>
        private const CalendarEventColumn SynchronizableProperties = CalendarEventColumn.RemoteId |
                                                                     CalendarEventColumn.RemoteVersionId |
                                                                     CalendarEventColumn.CreationDate |
                                                                     CalendarEventColumn.StartDate |
                                                                     CalendarEventColumn.StartDateTimeZoneId |
                                                                     CalendarEventColumn.EndDate |
                                                                     CalendarEventColumn.EndDateTimeZoneId |
                                                                     CalendarEventColumn.RecurrenceType |
                                                                     CalendarEventColumn.Summary |
                                                                     CalendarEventColumn.Description |
                                                                     CalendarEventColumn.Location |
                                                                     CalendarEventColumn.Categories |
                                                                     CalendarEventColumn.ScheduleType |
                                                                     CalendarEventColumn.Transparency |
                                                                     CalendarEventColumn.EventStatus |
                                                                     CalendarEventColumn.Duration |
                                                                     CalendarEventColumn.Frequency |
                                                                     CalendarEventColumn.Until |
                                                                     CalendarEventColumn.RecurrenceCount |
                                                                     CalendarEventColumn.RecurrenceInterval |
                                                                     CalendarEventColumn.BySecond |
                                                                     CalendarEventColumn.ByMinute |
                                                                     CalendarEventColumn.ByHour |
                                                                     CalendarEventColumn.ByDay |
                                                                     CalendarEventColumn.ByMonthDay |
                                                                     CalendarEventColumn.ByYearDay |
                                                                     CalendarEventColumn.ByWeekNo |
                                                                     CalendarEventColumn.ByMonth |
                                                                     CalendarEventColumn.BySetPos |
                                                                     CalendarEventColumn.WeekStart |
                                                                     CalendarEventColumn.RecurrenceId |
                                                                     CalendarEventColumn.ComponentIdentifier |
                                                                     CalendarEventColumn.ComponentSequence |
                                                                     CalendarEventColumn.ComponentLastModified |
                                                                     CalendarEventColumn.OrganizerAddress |
                                                                     CalendarEventColumn.Priority |
                                                                     CalendarEventColumn.OnlineMeetingJoinUrl |
                                                                     CalendarEventColumn.OnlineMeetingProperties |
                                                                     CalendarEventColumn.OnlineMeetingUpdateUrl |
                                                                     CalendarEventColumn.OnlineMeetingConfLink;

        /// <summary>
        /// True only when both zone ids are null or empty. For example, a null start zone with an
        /// empty end zone gives true, while a non-empty id on either side gives false.
        /// </summary>
        public bool IsAllDay => string.IsNullOrEmpty(StartDateTimeZoneId) && string.IsNullOrEmpty(EndDateTimeZoneId);

        /// <summary>
        /// Columns that count as a rescheduling change for the parameterless
        /// HasReschedulingChanges. It adds EventStatus and RecurrenceIdTimeZoneId beyond the date
        /// and rule fields, and it does not include Until or RecurrenceCount.
        /// </summary>
        private const CalendarEventColumn ReschedulingProperties = CalendarEventColumn.StartDate |
                                                                   CalendarEventColumn.StartDateTimeZoneId |
                                                                   CalendarEventColumn.EndDate |
                                                                   CalendarEventColumn.EndDateTimeZoneId |
                                                                   CalendarEventColumn.RecurrenceType |
                                                                   CalendarEventColumn.EventStatus |
                                                                   CalendarEventColumn.Duration |
                                                                   CalendarEventColumn.Frequency |
                                                                   CalendarEventColumn.RecurrenceInterval |
                                                                   CalendarEventColumn.BySecond |
                                                                   CalendarEventColumn.ByMinute |
                                                                   CalendarEventColumn.ByHour |
                                                                   CalendarEventColumn.ByDay |
                                                                   CalendarEventColumn.ByMonthDay |
                                                                   CalendarEventColumn.ByYearDay |
                                                                   CalendarEventColumn.ByWeekNo |
                                                                   CalendarEventColumn.ByMonth |
                                                                   CalendarEventColumn.BySetPos |
                                                                   CalendarEventColumn.WeekStart |
                                                                   CalendarEventColumn.RecurrenceId |
                                                                   CalendarEventColumn.RecurrenceIdTimeZoneId;

        /// <summary>
        /// Answers from the modification bits, not from the values. The setters only set bits and
        /// never clear them, so moving StartDate away and back again still reports a change.
        /// </summary>
        public bool HasReschedulingChanges()
        {
            return (modificationBits & (ulong)ReschedulingProperties) != 0;
        }

        /// <summary>
        /// Any bit shared by modificationBits and SynchronizableProperties makes this true. For
        /// example, after only Summary is changed the result is true, and after only Comment is
        /// changed it is false.
        /// </summary>
        public bool HasSynchronizationChanges => (modificationBits & (ulong)SynchronizableProperties) != 0;

        /// <summary>
        /// Adds the event's LocalVersion to the LocalVersion of each attendee and each reminder.
        /// The 0UL seeds make empty collections contribute 0. For example, event 3 with attendees 2
        /// and 5 and one reminder of 1 gives 11. The ulong sum wraps on overflow in an unchecked
        /// context, and it throws NullReferenceException if either collection is null.
        /// </summary>
        public ulong AggregateLocalVersion => LocalVersion + Attendees.Select(a => a.LocalVersion).Aggregate(0UL, (a, b) => a + b) + Reminders.Select(r => r.LocalVersion).Aggregate(0UL, (a, b) => a + b);

        /// <summary>
        /// Checks the DeletedOcurrences modification bit through the base HasModification. Setting
        /// the property to a different value sets that bit, even if the new string is shorter or
        /// empty.
        /// </summary>
        public bool HasRemovedOccurrences => HasModification((ulong)CalendarEventColumn.DeletedOcurrences);

        /// <summary>
        /// Reads SyncFlag and writes it back through the property, so both the getter check and the
        /// setter's change tracking apply. For example, with A already set, SetSyncFlags(A) on a
        /// loaded column leaves the modification bit alone.
        /// </summary>
        public void SetSyncFlags(SyncFlag flagsToSet) => SyncFlag |= flagsToSet;

        /// <summary>
        /// Masks out the given flags. For example, SyncFlag A|B with ClearSyncFlags(B) leaves A.
        /// Clearing a flag that is not set writes back an equal value, which sets no bit on a
        /// loaded column.
        /// </summary>
        public void ClearSyncFlags(SyncFlag flagsToClear) => SyncFlag &= ~flagsToClear;

        /// <summary>
        /// Compares current values instead of modification bits, which makes it usable when two
        /// instances are loaded separately. Unlike the ReschedulingProperties mask, EventStatus is
        /// not compared here, and neither path looks at Until or RecurrenceCount. A null other
        /// throws NullReferenceException.
        /// </summary>
        public bool HasReschedulingChanges(CalendarEvent other) =>
            StartDate != other.StartDate ||
            StartDateTimeZoneId != other.StartDateTimeZoneId ||
            EndDate != other.EndDate ||
            EndDateTimeZoneId != other.EndDateTimeZoneId ||
            RecurrenceType != other.RecurrenceType ||
            Duration != other.Duration ||
            Frequency != other.Frequency ||
            RecurrenceInterval != other.RecurrenceInterval ||
            BySecond != other.BySecond ||
            ByMinute != other.ByMinute ||
            ByHour != other.ByHour ||
            ByDay != other.ByDay ||
            ByMonthDay != other.ByMonthDay ||
            ByYearDay != other.ByYearDay ||
            ByWeekNo != other.ByWeekNo ||
            ByMonth != other.ByMonth ||
            BySetPos != other.BySetPos ||
            WeekStart != other.WeekStart ||
            RecurrenceId != other.RecurrenceId ||
            RecurrenceIdTimeZoneId != other.RecurrenceIdTimeZoneId;

        /// <summary>
        /// Produces an independent copy for a cache. Scalar and string fields are copied as they
        /// are, and the child collections are rebuilt from per-item clones so edits to the copy's
        /// attendees or reminders do not reach the original.
        /// </summary>
        object ICacheItem.Clone()
        {
            // MemberwiseClone copies every field of the object, including the DateTime mirrors and
            // any state held by DataItem. At this point both objects still share the same
            // Attendees and Reminders collections.
            CalendarEvent item = (CalendarEvent)MemberwiseClone();

            // Each child is cloned through its own ICacheItem.Clone and cast back. This throws if
            // either collection is null or if a child's Clone returns another type.
            List<CalendarAttendee> clonedAttendees = Attendees.Select(x => (CalendarAttendee)((ICacheItem)x).Clone()).ToList();
            List<CalendarReminder> clonedReminders = Reminders.Select(x => (CalendarReminder)((ICacheItem)x).Clone()).ToList();

            // These are direct assignments through the internal setters, so no modification bits
            // are touched. After this the copy's collections are List instances rather than
            // DataItemCollection.
            item.Attendees = clonedAttendees;
            item.Reminders = clonedReminders;

            return item;
        }

        /// <summary>
        /// Fills every column field directly, so no modification bits are set and
        /// OnBeforeSetterInvoked is never called. Unlike the public constructor, it leaves
        /// Attendees and Reminders unassigned, so the caller must set them before using
        /// AggregateLocalVersion or Clone.
        /// </summary>
        internal CalendarEvent(string remoteId,
                               string remoteVersionId,
                               SyncFlag syncFlag,
                               ulong localVersion,
                               ulong folderId,
                               long creationDate,
                               long startDate,
                               string startDateTimeZoneId,
                               long endDate,
                               string endDateTimeZoneId,
                               EventRecurrenceType recurrenceType,
                               string summary,
                               string description,
                               string location,
                               string categories,
                               EventScheduleType scheduleType,
                               EventTransparency transparency,
                               EventTransparency intendedTransparency,
                               ParticipationStatus eventStatus,
                               long duration,
                               RecurrenceFrequency frequency,
                               long until,
                               int recurrenceCount,
                               int recurrenceInterval,
                               string bySecond,
                               string byMinute,
                               string byHour,
                               string byDay,
                               string byMonthDay,
                               string byYearDay,
                               string byWeekNo,
                               string byMonth,
                               string bySetPos,
                               DayOfWeek weekStart,
                               long recurrenceId,
                               string recurrenceIdTimeZoneId,
                               string deletedOcurrences,
                               string overridenRecurrenceIds,
                               string componentIdentifier,
                               int componentSequence,
                               long componentLastModified,
                               string organizerDisplayName,
                               string organizerAddress,
                               string comment,
                               int priority,
                               string onlineMeetingJoinUrl,
                               string onlineMeetingProperties,
                               string onlineMeetingUpdateUrl,
                               string onlineMeetingConfLink)
        {
            this.remoteId = remoteId;
            this.remoteVersionId = remoteVersionId;
            this.syncFlag = syncFlag;
            this.localVersion = localVersion;
            this.folderId = folderId;
            this.creationDate = creationDate;
            // Each date handler runs right after its field is stored, because it reads the value
            // back through the getter. Passing 0 as the old value has no effect since the handlers
            // ignore it.
            OnCreationDatePropertyChanged(0);
            this.startDate = startDate;
            OnStartDatePropertyChanged(0);
            this.startDateTimeZoneId = startDateTimeZoneId;
            this.endDate = endDate;
            OnEndDatePropertyChanged(0);
            this.endDateTimeZoneId = endDateTimeZoneId;
            this.recurrenceType = recurrenceType;
            this.summary = summary;
            this.description = description;
            this.location = location;
            this.categories = categories;
            this.scheduleType = scheduleType;
            this.transparency = transparency;
            this.intendedTransparency = intendedTransparency;
            this.eventStatus = eventStatus;
            this.duration = duration;
            this.frequency = frequency;
            this.until = until;
            OnUntilPropertyChanged(0);
            this.recurrenceCount = recurrenceCount;
            this.recurrenceInterval = recurrenceInterval;
            this.bySecond = bySecond;
            this.byMinute = byMinute;
            this.byHour = byHour;
            this.byDay = byDay;
            this.byMonthDay = byMonthDay;
            this.byYearDay = byYearDay;
            this.byWeekNo = byWeekNo;
            this.byMonth = byMonth;
            this.bySetPos = bySetPos;
            this.weekStart = weekStart;
            // RecurrenceIdDateTime is derived from the ticks alone. recurrenceIdTimeZoneId, stored
            // next, plays no part in that value.
            this.recurrenceId = recurrenceId;
            OnRecurrenceIdPropertyChanged(0);
            this.recurrenceIdTimeZoneId = recurrenceIdTimeZoneId;
            this.deletedOcurrences = deletedOcurrences;
            this.overridenRecurrenceIds = overridenRecurrenceIds;
            this.componentIdentifier = componentIdentifier;
            this.componentSequence = componentSequence;
            this.componentLastModified = componentLastModified;
            OnComponentLastModifiedPropertyChanged(0);
            this.organizerDisplayName = organizerDisplayName;
            this.organizerAddress = organizerAddress;
            this.comment = comment;
            this.priority = priority;
            this.onlineMeetingJoinUrl = onlineMeetingJoinUrl;
            this.onlineMeetingProperties = onlineMeetingProperties;
            this.onlineMeetingUpdateUrl = onlineMeetingUpdateUrl;
            this.onlineMeetingConfLink = onlineMeetingConfLink;
        }

        #region Properties
        /// <summary>
        /// The setter below is the template for every column property in this region. The date
        /// properties add a step that refreshes their DateTime mirror.
        /// </summary>
        public string RemoteId
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.RemoteId);
                return remoteId;
            }
            set
            {
                // Runs before any comparison, so it is reached even when the assignment ends up
                // changing nothing.
                OnBeforeSetterInvoked();
                // Read before the field is touched, because the decision to set the bit and the
                // later ClearPartialReadFlag call both depend on the state before the assignment.
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.RemoteId);
                // Assigning to an unloaded column sets the bit even if the value is equal, for
                // example null onto null, while an equal value on a loaded column is ignored.
                // String comparison here is ordinal and case-sensitive.
                if (value != remoteId || !isLoaded)
                {
                    // The bit is set with an OR and is never cleared by any code in this class.
                    modificationBits |= (ulong)CalendarEventColumn.RemoteId;
                    remoteId = value;
                    // Runs only for a column that was unloaded before this assignment, after the
                    // new value is stored.
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.RemoteId);
                }
            }
        }

        /// <summary>
        /// Follows the RemoteId pattern. It belongs to SynchronizableProperties but not to
        /// ReschedulingProperties.
        /// </summary>
        public string RemoteVersionId
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.RemoteVersionId);
                return remoteVersionId;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.RemoteVersionId);
                if (value != remoteVersionId || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.RemoteVersionId;
                    remoteVersionId = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.RemoteVersionId);
                }
            }
        }

        /// <summary>
        /// Also updated by SetSyncFlags and ClearSyncFlags through this setter. It is in neither
        /// column mask, so changing it does not affect HasSynchronizationChanges.
        /// </summary>
        public SyncFlag SyncFlag
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.SyncFlag);
                return syncFlag;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.SyncFlag);
                if (value != syncFlag || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.SyncFlag;
                    syncFlag = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.SyncFlag);
                }
            }
        }

        /// <summary>
        /// Added into AggregateLocalVersion together with the children's versions. It is outside
        /// both masks, so bumping it does not raise HasSynchronizationChanges.
        /// </summary>
        public ulong LocalVersion
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.LocalVersion);
                return localVersion;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.LocalVersion);
                if (value != localVersion || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.LocalVersion;
                    localVersion = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.LocalVersion);
                }
            }
        }

        /// <summary>
        /// Tracked like the other columns but in neither mask, so moving an event to another folder
        /// is not reported by HasSynchronizationChanges or HasReschedulingChanges.
        /// </summary>
        public ulong FolderId
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.FolderId);
                return folderId;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.FolderId);
                if (value != folderId || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.FolderId;
                    folderId = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.FolderId);
                }
            }
        }

        /// <summary>
        /// Order in the setter: set the bit, keep the old ticks, store the new ticks, refresh
        /// CreationDateTime, then clear the partial-read flag if the column was unloaded. The
        /// refresh therefore reads the getter before that flag is cleared.
        /// </summary>
        public long CreationDate
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.CreationDate);
                return creationDate;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.CreationDate);
                if (value != creationDate || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.CreationDate;
                    // Captured only to pass to the handler, which currently ignores it.
                    long oldValue = creationDate;
                    creationDate = value;
                    // If the ticks are outside the DateTime range this throws after the field and
                    // bit have already changed.
                    OnCreationDatePropertyChanged(oldValue);
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.CreationDate);
                }
            }
        }

        /// <summary>
        /// Counted by both masks and compared in HasReschedulingChanges(other). A change here also
        /// refreshes StartDateTime through the same ordered steps as CreationDate.
        /// </summary>
        public long StartDate
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.StartDate);
                return startDate;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.StartDate);
                if (value != startDate || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.StartDate;
                    long oldValue = startDate;
                    startDate = value;
                    OnStartDatePropertyChanged(oldValue);
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.StartDate);
                }
            }
        }

        /// <summary>
        /// Part of both masks. Together with EndDateTimeZoneId, it decides IsAllDay, so setting it
        /// to null or empty can turn an event all-day.
        /// </summary>
        public string StartDateTimeZoneId
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.StartDateTimeZoneId);
                return startDateTimeZoneId;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.StartDateTimeZoneId);
                if (value != startDateTimeZoneId || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.StartDateTimeZoneId;
                    startDateTimeZoneId = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.StartDateTimeZoneId);
                }
            }
        }

        /// <summary>
        /// Part of both masks. It refreshes EndDateTime in the same order as the other date
        /// setters.
        /// </summary>
        public long EndDate
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.EndDate);
                return endDate;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.EndDate);
                if (value != endDate || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.EndDate;
                    long oldValue = endDate;
                    endDate = value;
                    OnEndDatePropertyChanged(oldValue);
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.EndDate);
                }
            }
        }

        /// <summary>
        /// Part of both masks. A non-empty value here on its own makes IsAllDay false.
        /// </summary>
        public string EndDateTimeZoneId
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.EndDateTimeZoneId);
                return endDateTimeZoneId;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.EndDateTimeZoneId);
                if (value != endDateTimeZoneId || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.EndDateTimeZoneId;
                    endDateTimeZoneId = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.EndDateTimeZoneId);
                }
            }
        }

        /// <summary>
        /// Counted for both synchronization and rescheduling, and compared by
        /// HasReschedulingChanges(other).
        /// </summary>
        public EventRecurrenceType RecurrenceType
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.RecurrenceType);
                return recurrenceType;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.RecurrenceType);
                if (value != recurrenceType || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.RecurrenceType;
                    recurrenceType = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.RecurrenceType);
                }
            }
        }

        /// <summary>
        /// Counted only for synchronization. Changing text fields like this one never reports a
        /// rescheduling change.
        /// </summary>
        public string Summary
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.Summary);
                return summary;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.Summary);
                if (value != summary || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.Summary;
                    summary = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.Summary);
                }
            }
        }

        /// <summary>
        /// Synchronization-only column, with the same change tracking as Summary.
        /// </summary>
        public string Description
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.Description);
                return description;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.Description);
                if (value != description || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.Description;
                    description = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.Description);
                }
            }
        }

        /// <summary>
        /// Synchronization-only column. Editing the location does not count as rescheduling.
        /// </summary>
        public string Location
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.Location);
                return location;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.Location);
                if (value != location || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.Location;
                    location = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.Location);
                }
            }
        }

        /// <summary>
        /// Stored as one string. Any difference in it, including case or order, sets the
        /// synchronization bit on a loaded column.
        /// </summary>
        public string Categories
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.Categories);
                return categories;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.Categories);
                if (value != categories || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.Categories;
                    categories = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.Categories);
                }
            }
        }

        /// <summary>
        /// Synchronization-only column.
        /// </summary>
        public EventScheduleType ScheduleType
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.ScheduleType);
                return scheduleType;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.ScheduleType);
                if (value != scheduleType || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.ScheduleType;
                    scheduleType = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.ScheduleType);
                }
            }
        }

        /// <summary>
        /// In SynchronizableProperties. The separate IntendedTransparency column below is not.
        /// </summary>
        public EventTransparency Transparency
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.Transparency);
                return transparency;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.Transparency);
                if (value != transparency || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.Transparency;
                    transparency = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.Transparency);
                }
            }
        }

        /// <summary>
        /// Outside both masks, so changing it alone leaves HasSynchronizationChanges false.
        /// </summary>
        public EventTransparency IntendedTransparency
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.IntendedTransparency);
                return intendedTransparency;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.IntendedTransparency);
                if (value != intendedTransparency || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.IntendedTransparency;
                    intendedTransparency = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.IntendedTransparency);
                }
            }
        }

        /// <summary>
        /// In both masks, so a status change counts as rescheduling for the parameterless
        /// HasReschedulingChanges, but HasReschedulingChanges(other) does not compare it.
        /// </summary>
        public ParticipationStatus EventStatus
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.EventStatus);
                return eventStatus;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.EventStatus);
                if (value != eventStatus || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.EventStatus;
                    eventStatus = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.EventStatus);
                }
            }
        }

        /// <summary>
        /// A plain long with no DateTime mirror. It is in both masks and is compared by
        /// HasReschedulingChanges(other).
        /// </summary>
        public long Duration
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.Duration);
                return duration;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.Duration);
                if (value != duration || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.Duration;
                    duration = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.Duration);
                }
            }
        }

        /// <summary>
        /// In both masks and compared by HasReschedulingChanges(other).
        /// </summary>
        public RecurrenceFrequency Frequency
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.Frequency);
                return frequency;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.Frequency);
                if (value != frequency || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.Frequency;
                    frequency = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.Frequency);
                }
            }
        }

        /// <summary>
        /// Has a UTC mirror in UntilDateTime. It is in SynchronizableProperties but not in
        /// ReschedulingProperties, and HasReschedulingChanges(other) does not compare it either.
        /// </summary>
        public long Until
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.Until);
                return until;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.Until);
                if (value != until || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.Until;
                    long oldValue = until;
                    until = value;
                    OnUntilPropertyChanged(oldValue);
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.Until);
                }
            }
        }

        /// <summary>
        /// Synchronization-only. Neither rescheduling check looks at the occurrence count.
        /// </summary>
        public int RecurrenceCount
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.RecurrenceCount);
                return recurrenceCount;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.RecurrenceCount);
                if (value != recurrenceCount || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.RecurrenceCount;
                    recurrenceCount = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.RecurrenceCount);
                }
            }
        }

        /// <summary>
        /// In both masks and compared by HasReschedulingChanges(other), unlike RecurrenceCount
        /// above.
        /// </summary>
        public int RecurrenceInterval
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.RecurrenceInterval);
                return recurrenceInterval;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.RecurrenceInterval);
                if (value != recurrenceInterval || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.RecurrenceInterval;
                    recurrenceInterval = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.RecurrenceInterval);
                }
            }
        }

        /// <summary>
        /// This and the following rule-part strings, up to BySetPos, are each in both masks and
        /// compared one by one in HasReschedulingChanges(other).
        /// </summary>
        public string BySecond
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.BySecond);
                return bySecond;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.BySecond);
                if (value != bySecond || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.BySecond;
                    bySecond = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.BySecond);
                }
            }
        }

        /// <summary>
        /// Same tracking as BySecond. It is compared as a whole string, not as a parsed list.
        /// </summary>
        public string ByMinute
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.ByMinute);
                return byMinute;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.ByMinute);
                if (value != byMinute || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.ByMinute;
                    byMinute = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.ByMinute);
                }
            }
        }

        /// <summary>
        /// Same tracking as BySecond, with the rescheduling membership it shares.
        /// </summary>
        public string ByHour
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.ByHour);
                return byHour;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.ByHour);
                if (value != byHour || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.ByHour;
                    byHour = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.ByHour);
                }
            }
        }

        /// <summary>
        /// Same tracking as the other rule parts. Reordering the same days still counts as a change
        /// because the string differs.
        /// </summary>
        public string ByDay
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.ByDay);
                return byDay;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.ByDay);
                if (value != byDay || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.ByDay;
                    byDay = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.ByDay);
                }
            }
        }

        /// <summary>
        /// Rule-part string in both masks.
        /// </summary>
        public string ByMonthDay
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.ByMonthDay);
                return byMonthDay;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.ByMonthDay);
                if (value != byMonthDay || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.ByMonthDay;
                    byMonthDay = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.ByMonthDay);
                }
            }
        }

        /// <summary>
        /// Rule-part string in both masks.
        /// </summary>
        public string ByYearDay
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.ByYearDay);
                return byYearDay;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.ByYearDay);
                if (value != byYearDay || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.ByYearDay;
                    byYearDay = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.ByYearDay);
                }
            }
        }

        /// <summary>
        /// Rule-part string in both masks.
        /// </summary>
        public string ByWeekNo
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.ByWeekNo);
                return byWeekNo;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.ByWeekNo);
                if (value != byWeekNo || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.ByWeekNo;
                    byWeekNo = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.ByWeekNo);
                }
            }
        }

        /// <summary>
        /// Rule-part string in both masks.
        /// </summary>
        public string ByMonth
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.ByMonth);
                return byMonth;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.ByMonth);
                if (value != byMonth || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.ByMonth;
                    byMonth = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.ByMonth);
                }
            }
        }

        /// <summary>
        /// Last of the rule-part strings. It is in both masks and compared by
        /// HasReschedulingChanges(other).
        /// </summary>
        public string BySetPos
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.BySetPos);
                return bySetPos;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.BySetPos);
                if (value != bySetPos || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.BySetPos;
                    bySetPos = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.BySetPos);
                }
            }
        }

        /// <summary>
        /// A DayOfWeek enum value. It is in both masks and compared by
        /// HasReschedulingChanges(other).
        /// </summary>
        public DayOfWeek WeekStart
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.WeekStart);
                return weekStart;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.WeekStart);
                if (value != weekStart || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.WeekStart;
                    weekStart = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.WeekStart);
                }
            }
        }

        /// <summary>
        /// Refreshes RecurrenceIdDateTime through its handler. It is in both masks and compared by
        /// HasReschedulingChanges(other).
        /// </summary>
        public long RecurrenceId
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.RecurrenceId);
                return recurrenceId;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.RecurrenceId);
                if (value != recurrenceId || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.RecurrenceId;
                    long oldValue = recurrenceId;
                    recurrenceId = value;
                    OnRecurrenceIdPropertyChanged(oldValue);
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.RecurrenceId);
                }
            }
        }

        /// <summary>
        /// In ReschedulingProperties and compared by HasReschedulingChanges(other), but not in
        /// SynchronizableProperties.
        /// </summary>
        public string RecurrenceIdTimeZoneId
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.RecurrenceIdTimeZoneId);
                return recurrenceIdTimeZoneId;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.RecurrenceIdTimeZoneId);
                if (value != recurrenceIdTimeZoneId || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.RecurrenceIdTimeZoneId;
                    recurrenceIdTimeZoneId = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.RecurrenceIdTimeZoneId);
                }
            }
        }

        /// <summary>
        /// Its modification bit is what HasRemovedOccurrences reports. It is outside both masks.
        /// </summary>
        public string DeletedOcurrences
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.DeletedOcurrences);
                return deletedOcurrences;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.DeletedOcurrences);
                if (value != deletedOcurrences || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.DeletedOcurrences;
                    deletedOcurrences = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.DeletedOcurrences);
                }
            }
        }

        /// <summary>
        /// Tracked like the others but outside both masks, so editing it changes neither
        /// HasSynchronizationChanges nor HasReschedulingChanges.
        /// </summary>
        public string OverridenRecurrenceIds
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.OverridenRecurrenceIds);
                return overridenRecurrenceIds;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.OverridenRecurrenceIds);
                if (value != overridenRecurrenceIds || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.OverridenRecurrenceIds;
                    overridenRecurrenceIds = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.OverridenRecurrenceIds);
                }
            }
        }

        /// <summary>
        /// Synchronization-only column.
        /// </summary>
        public string ComponentIdentifier
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.ComponentIdentifier);
                return componentIdentifier;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.ComponentIdentifier);
                if (value != componentIdentifier || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.ComponentIdentifier;
                    componentIdentifier = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.ComponentIdentifier);
                }
            }
        }

        /// <summary>
        /// Synchronization-only column. An int compared by value.
        /// </summary>
        public int ComponentSequence
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.ComponentSequence);
                return componentSequence;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.ComponentSequence);
                if (value != componentSequence || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.ComponentSequence;
                    componentSequence = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.ComponentSequence);
                }
            }
        }

        /// <summary>
        /// Refreshes ComponentLastModifiedDateTime in the same order as the other date setters, and
        /// it is counted for synchronization only.
        /// </summary>
        public long ComponentLastModified
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.ComponentLastModified);
                return componentLastModified;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.ComponentLastModified);
                if (value != componentLastModified || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.ComponentLastModified;
                    long oldValue = componentLastModified;
                    componentLastModified = value;
                    OnComponentLastModifiedPropertyChanged(oldValue);
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.ComponentLastModified);
                }
            }
        }

        /// <summary>
        /// Outside both masks, even though OrganizerAddress below is in SynchronizableProperties.
        /// </summary>
        public string OrganizerDisplayName
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.OrganizerDisplayName);
                return organizerDisplayName;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.OrganizerDisplayName);
                if (value != organizerDisplayName || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.OrganizerDisplayName;
                    organizerDisplayName = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.OrganizerDisplayName);
                }
            }
        }

        /// <summary>
        /// Synchronization-only column.
        /// </summary>
        public string OrganizerAddress
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.OrganizerAddress);
                return organizerAddress;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.OrganizerAddress);
                if (value != organizerAddress || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.OrganizerAddress;
                    organizerAddress = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.OrganizerAddress);
                }
            }
        }

        /// <summary>
        /// Outside both masks, so a change here sets only its own bit.
        /// </summary>
        public string Comment
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.Comment);
                return comment;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.Comment);
                if (value != comment || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.Comment;
                    comment = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.Comment);
                }
            }
        }

        /// <summary>
        /// Synchronization-only column. An int compared by value.
        /// </summary>
        public int Priority
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.Priority);
                return priority;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.Priority);
                if (value != priority || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.Priority;
                    priority = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.Priority);
                }
            }
        }

        /// <summary>
        /// This and the three online-meeting columns after it are each synchronization-only.
        /// </summary>
        public string OnlineMeetingJoinUrl
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.OnlineMeetingJoinUrl);
                return onlineMeetingJoinUrl;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.OnlineMeetingJoinUrl);
                if (value != onlineMeetingJoinUrl || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.OnlineMeetingJoinUrl;
                    onlineMeetingJoinUrl = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.OnlineMeetingJoinUrl);
                }
            }
        }

        /// <summary>
        /// Synchronization-only column, tracked as a single string.
        /// </summary>
        public string OnlineMeetingProperties
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.OnlineMeetingProperties);
                return onlineMeetingProperties;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.OnlineMeetingProperties);
                if (value != onlineMeetingProperties || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.OnlineMeetingProperties;
                    onlineMeetingProperties = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.OnlineMeetingProperties);
                }
            }
        }

        /// <summary>
        /// Synchronization-only column.
        /// </summary>
        public string OnlineMeetingUpdateUrl
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.OnlineMeetingUpdateUrl);
                return onlineMeetingUpdateUrl;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.OnlineMeetingUpdateUrl);
                if (value != onlineMeetingUpdateUrl || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.OnlineMeetingUpdateUrl;
                    onlineMeetingUpdateUrl = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.OnlineMeetingUpdateUrl);
                }
            }
        }

        /// <summary>
        /// Synchronization-only column, and the last member of SynchronizableProperties.
        /// </summary>
        public string OnlineMeetingConfLink
        {
            get
            {
                VerifyPartialRead((ulong)CalendarEventColumn.OnlineMeetingConfLink);
                return onlineMeetingConfLink;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool isLoaded = IsPropertyLoaded((ulong)CalendarEventColumn.OnlineMeetingConfLink);
                if (value != onlineMeetingConfLink || !isLoaded)
                {
                    modificationBits |= (ulong)CalendarEventColumn.OnlineMeetingConfLink;
                    onlineMeetingConfLink = value;
                    if (!isLoaded)
                        ClearPartialReadFlag((ulong)CalendarEventColumn.OnlineMeetingConfLink);
                }
            }
        }
        #endregion
    }
}
