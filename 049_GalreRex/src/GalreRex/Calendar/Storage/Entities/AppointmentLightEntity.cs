/*
 * Holds a lightweight appointment row whose start and end are kept as raw tick counts, with
 * matching UTC DateTime properties that the StartDate and EndDate setters keep in step. All other
 * members are plain auto-properties, and the inlining hints on their accessors only change how
 * calls compile, not what they do.
 */
using System;
using System.Runtime.CompilerServices;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Calendar.Storage.Entities
{
    internal class AppointmentLightEntity
    {
        /// <summary>
        /// Tick backing fields start at zero, the same tick count as the derived DateTime
        /// properties' default values.
        /// </summary>
        private long startDate;
        private long endDate;
        private SyncFlag syncFlag;

        public int Id
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set;
        }

        public string Summary
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set;
        }

        public string Location
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set;
        }

        public RecurrenceFrequency Frequency
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set;
        }

        public long StartDate
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => startDate;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                // The DateTime is rebuilt only when the tick value changes. Assigning 0 to a new
                // entity therefore leaves StartDateTime at default(DateTime), which has the same
                // ticks but Kind Unspecified rather than Utc.
                if (startDate != value)
                {
                    startDate = value;
                    // Ticks are read as UTC: 864000000000, one day of ticks, gives midnight UTC
                    // one day after DateTime.MinValue. A negative value or one above
                    // DateTime.MaxValue.Ticks makes this constructor throw after startDate has
                    // already been overwritten.
                    StartDateTime = new DateTime(value, DateTimeKind.Utc);
                }
            }
        }

        /// <summary>
        /// Private setter: StartDate is the only way to change this value.
        /// </summary>
        public DateTime StartDateTime { get; private set; }

        public long EndDate
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => endDate;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                // Same rules as StartDate: the DateTime is rebuilt only on a change, ticks are
                // read as UTC, and an out-of-range value throws after endDate is already stored.
                if (endDate != value)
                {
                    endDate = value;
                    EndDateTime = new DateTime(value, DateTimeKind.Utc);
                }
            }
        }

        public SyncFlag SyncFlag
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => syncFlag;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                if (syncFlag != value)
                {
                    syncFlag = value;
                }
            }
        }

        /// <summary>
        /// Private setter: EndDate is the only way to change this value.
        /// </summary>
        public DateTime EndDateTime { get; private set; }

        public int FolderId
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set;
        }

        public string UniqueIdentifier
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set;
        }

        public string StartDateTimeZoneId
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set;
        }

        public string EndDateTimeZoneId
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set;
        }
    }
}
