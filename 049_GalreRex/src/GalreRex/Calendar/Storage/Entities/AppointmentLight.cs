/*
 * A lightweight appointment record that implements IAppointmentLight and keeps its start and end
 * as raw tick counts, together with display text, recurrence data and attendee data. Summary and
 * Location store null as an empty string, so readers never see null for them. StartDateTime and
 * EndDateTime build a DateTime from the stored ticks on every read. Timed appointments are
 * converted from UTC to local time, while all-day ones come back unshifted with UTC kind.
 * IsRecurring, IsMeeting and AppointmentType are not stored: they are recomputed from Frequency,
 * AttendeesCount and the GetAppointmentLightType extension each time they are read.
 */
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Calendar.Storage.Enums;
using OfficeSuite.Calendar.Storage.Utils;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using System;
using System.Runtime.CompilerServices;

namespace OfficeSuite.Calendar.Storage.Entities
{
    public class AppointmentLight : IAppointmentLight
    {
        private RecurrenceFrequency frequency;
        private long startDate;
        private long endDate;
        private SyncFlag syncFlag;
        private int attendeesCount;
        private ParticipationStatusLight? attendeeStatus;
        private string componentIdentifier;
        private bool isAllDay;
        private ParticipationStatus eventStatus;
        private string organizerAddress;
        private EventRecurrenceType recurrenceType;
        private bool isReadOnly;
        private long recurrenceId;
        /// <summary>
        /// Starts as an empty string rather than null, so Summary returns a non-null value even if
        /// it is never assigned.
        /// </summary>
        private string summary = string.Empty;
        private string location = string.Empty;
        
        public Account Account { get; set; }
        public ulong Id { get; set; }
        public string Summary 
        { 
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return this.summary; }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set 
            { 
                // Null still reaches the store: with summary "" and value null, the two differ, so
                // the next line stores "" in place of null.
                if (this.summary != value)
                {
                    this.summary = value ?? string.Empty;
                }
            }
        }
        public string Location
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return this.location; }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                // Same null handling as Summary: assigning null stores an empty string.
                if (this.location != value)
                {
                    this.location = value ?? string.Empty;
                }
            }
        }

        public RecurrenceFrequency Frequency 
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return this.frequency; }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set { this.frequency = value; }
        }

        /// <summary>
        /// Holds DateTime ticks, not a formatted date; StartDateTime reads them as a UTC instant.
        /// </summary>
        public long StartDate  
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return this.startDate; }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                if (this.startDate != value)
                {
                    this.startDate = value;
                }
            }
        }

        /// <summary>
        /// Built anew on each read. The DateTime constructor throws ArgumentOutOfRangeException if
        /// StartDate is negative or above DateTime.MaxValue.Ticks.
        /// </summary>
        public DateTime StartDateTime
        {
            get
            {
                // Only timed appointments are converted to local time.
                if (!IsAllDay)
                {
                    return new DateTime(StartDate, DateTimeKind.Utc).FromUtcToLocalTimeZone();
                }
                // All-day ticks skip the conversion. As a result, a day stored as midnight UTC
                // still shows that calendar day, and is not moved to the previous evening in a
                // zone behind UTC.
                return new DateTime(StartDate, DateTimeKind.Utc);
            }
        }

        public long EndDate 
        { 
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return this.endDate; }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                if (this.endDate != value)
                {
                    this.endDate = value;
                }
            }
        }

        public SyncFlag SyncFlag
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return this.syncFlag; }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                if (this.syncFlag != value)
                {
                    this.syncFlag = value;
                }
            } 
        }

        /// <summary>
        /// Applies the same all-day and timed rule as StartDateTime, here to EndDate.
        /// </summary>
        public DateTime EndDateTime
        {
            get
            {
                if (!IsAllDay)
                {
                    return new DateTime(EndDate, DateTimeKind.Utc).FromUtcToLocalTimeZone();
                }
                return new DateTime(EndDate, DateTimeKind.Utc);
            }
        }

        public ulong FolderId { get; set; }

        public int AttendeesCount
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return this.attendeesCount; }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set { this.attendeesCount = value; }
        }

        /// <summary>
        /// Nullable, so "no status recorded" can be told apart from every ParticipationStatusLight
        /// value.
        /// </summary>
        public ParticipationStatusLight? AttendeeStatus
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return this.attendeeStatus; }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set { this.attendeeStatus = value; }
        }

        /// <summary>
        /// Computed from Frequency on each read, so it changes as soon as Frequency is set.
        /// </summary>
        public bool IsRecurring => AppointmentLightHelper.IsRecurring(Frequency);

        /// <summary>
        /// Computed from AttendeesCount on each read; setting the count directly changes the
        /// result.
        /// </summary>
        public bool IsMeeting => AppointmentLightHelper.IsMeeting(AttendeesCount);

        /// <summary>
        /// Derived through an extension method every time it is read; nothing is cached.
        /// </summary>
        public AppointmentLightType AppointmentType => this.GetAppointmentLightType();

        public string ComponentIdentifier
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => this.componentIdentifier;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => this.componentIdentifier = value;
        }

        public bool IsAllDay
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => this.isAllDay;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => this.isAllDay = value;
        }

        public ParticipationStatus EventStatus
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => this.eventStatus;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => this.eventStatus = value;
        }

        public string OrganizerAddress
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => this.organizerAddress;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => this.organizerAddress = value;
        }

        public EventRecurrenceType RecurrenceType
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => this.recurrenceType;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => this.recurrenceType = value;
        }

        public bool IsReadOnly
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => this.isReadOnly;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => this.isReadOnly = value;
        }

        public long RecurrenceId
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => this.recurrenceId;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => this.recurrenceId = value;
        }
    }
}
