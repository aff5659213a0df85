using OfficeSuite.Calendar.Storage.Data;
using System;

namespace OfficeSuite.Calendar.Core.Data
{
    /// <summary>
    /// Pairs a requested reservation with an existing one it overlaps; dates are stored in UTC
    /// unless the matching all-day flag is set.
    /// </summary>
    public class EventConflict
    {

        // this will be in utc
        public DateTime ReservationRequestDate { get; set; }


        public bool IsReservationRequestAllDay { get; set; }
        /// <summary>
        /// All-day dates are returned unchanged, because converting a date-only value across time
        /// zones could move it to the neighbouring day.
        /// </summary>
        public DateTime ReservationRequestDateLocalTime
        {
            get
            {
                return IsReservationRequestAllDay ? ReservationRequestDate : ReservationRequestDate.FromUtcToLocalTimeZone();
            }
        }

        // this should be a dataset, given that this might be a recurring event, which will bit in the same component id as the dataset member.
        public EventDataset ConflictingDataset { get; set; }



        public DateTime ConflictingReservationDate { get; set; }
        /// <summary>
        /// Same rule as the request side: an all-day conflicting date is returned as stored, any
        /// other is converted from UTC to local time.
        /// </summary>
        public DateTime ConflictingReservationDateLocalTime
        {
            get
            {
                return IsConflictingReservationAllDay ? ConflictingReservationDate : ConflictingReservationDate.FromUtcToLocalTimeZone();
            }
        }

        public bool IsConflictingReservationAllDay { get; set; }
    }
}
