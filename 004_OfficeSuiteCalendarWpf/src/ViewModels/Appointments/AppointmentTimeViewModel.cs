/*
 * Holds the editable start and end of an appointment: dates, times of day, time zones and an
 * all-day flag, each kept as wall-clock values in its own zone. The setters keep the end tied to
 * the start. Moving the start date or start time shifts the end by the same amount, and changing
 * the start zone drags the end zone along when the two matched. Toggling all-day moves a midnight
 * end by one day. GetErrorNotification should return null before either GetTimeViewModelData
 * method is called, since those read the nullable values directly and convert them to UTC ticks.
 * The initial variant works from the snapshot taken through ChangeableProperties.
 */
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.Helpers;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
    public class AppointmentTimeViewModel : ChangeTrackingViewModel, IEquatable<AppointmentTimeViewModel>
    {
        protected readonly ILocalizationService localization;

        private DateTime? start;
        private TimeSpan? startTime;
        private TimeSpan? endTime;
        private DateTime? end;
        private TimeZoneInfo startTimeZone;
        private TimeZoneInfo endTimeZone;
        private bool isTimezonesSelectionActive;
        private bool isAllDay;
        private bool savedTimezonesSelectionActive;
        private List<object> savedSchedulingInfo;

        /// <summary>
        /// Built from the system zone list; the default zones are picked out of this same
        /// collection, so the selection matches one of its items.
        /// </summary>
        public ReadOnlyCollection<TimeZoneInfo> TimeZones { get; } = TimeZoneInfo.GetSystemTimeZones();

        public ObservableCollection<TimeSpan> StartClockItems { get; } = new ObservableCollection<TimeSpan>();

        public ObservableCollection<TimeSpan> EndClockItems { get; } = new ObservableCollection<TimeSpan>();

        /// <summary>
        /// Starts both dates at today with no times, and both clock lists at quarter hours from
        /// midnight. StartDate is set while the old value is still null, so the setter does not
        /// shift EndDate.
        /// </summary>
        public AppointmentTimeViewModel(ILocalizationService localization, ILogger logger)
            : base(logger)
        {
            this.localization = localization;

            var dateTime = DateTime.Now.Date;
            StartDate = dateTime;
            EndDate = dateTime;
            FillClockItems(StartClockItems, new TimeSpan());
            FillClockItems(EndClockItems, new TimeSpan());

            SetDefaultTimeZones();
        }

        /// <summary>
        /// The zone is assigned first, so the end zone may follow it. The StartDate and StartTime
        /// setters then shift the current end by the same amount before any later SetEndDateTime
        /// call overwrites it.
        /// </summary>
        public void SetStartDateTime(DateTime appointmentStart, TimeZoneInfo timeZoneInfo)
        {
            StartTimeZone = timeZoneInfo;

            if (!timeZoneInfo.Equals(TimeZoneInfo.Local))
            {
                appointmentStart = OfficeSuite.Organizer.Core.DateTimeExtensions.FromLocal(appointmentStart, timeZoneInfo.Id);
            }

            StartDate = appointmentStart.Date;
            StartTime = appointmentStart.TimeOfDay;
        }

        public void SetEndDateTime(DateTime appointmentEnd, TimeZoneInfo timeZoneInfo)
        {
            EndTimeZone = timeZoneInfo;

            if (timeZoneInfo != TimeZoneInfo.Local)
            {
                appointmentEnd = OfficeSuite.Organizer.Core.DateTimeExtensions.FromLocal(appointmentEnd, timeZoneInfo.Id);
            }

            EndDate = appointmentEnd.Date;
            EndTime = appointmentEnd.TimeOfDay;
        }

        /// <summary>
        /// Fields are assigned directly rather than through StartTimeZone, whose setter reads
        /// EndTimeZone.Id and would meet a null end zone during construction.
        /// </summary>
        private void SetDefaultTimeZones()
		{
			var timeZone = TimeZones.FirstOrDefault(x => x.Id == TimeZoneInfo.Local.Id);

			this.startTimeZone = timeZone;
			this.endTimeZone = timeZone;
		}

		public void SetTimeZoneSelectionActive()
		{
			// Turned on whenever either end uses a zone other than the local one.
			IsTimezonesSelectionActive = (!Equals(StartTimeZone, TimeZoneInfo.Local)) || (!Equals(EndTimeZone, TimeZoneInfo.Local));
		}

        public DateTime? StartDate
        {
            get => this.start;

            set
            {
				var oldValue = this.start;

                if (this.start != value)
                {
                    this.start = value;
                    RaisePropertyChanged("StartDate");

					// Keeps the duration when the start date moves. For example, a start moved
					// from the 3rd to the 5th moves an end on the 4th to the 6th. The first
					// assignment, from null, shifts nothing.
					if (value.HasValue && oldValue.HasValue && EndDate.HasValue)
					{
						TimeSpan difference = value.Value.Subtract(oldValue.Value);
						EndDate = EndDate.Value.Add(difference);
					}
                }
            }
        }

		public DateTime? StartDateTimeZoned
		{
			get
			{
				DateTime? date = null;

				// Returns null unless both parts are present; the result carries no zone kind, so
				// it is still wall-clock time in StartTimeZone.
				if (StartDate != null && startTime != null)
					date = DateTime.SpecifyKind(StartDate.Value.Add(startTime.Value), DateTimeKind.Unspecified);

				return date;
			}
		}

		/// <summary>
		/// Snapshot used for change tracking. The keys must stay in step with those read back in
		/// GetInitialTimeViewModelDataUtc.
		/// </summary>
		protected override IDictionary<string, object> ChangeableProperties =>
			new Dictionary<string, object>
			{
				{ nameof(IsAllDay), IsAllDay },
				{ nameof(StartDate), StartDate },
				{ nameof(StartTime), StartTime },
				{ nameof(StartTimeZone), StartTimeZone },
				{ nameof(EndDate), EndDate },
				{ nameof(EndTime), EndTime },
				{ nameof(EndTimeZone), EndTimeZone }
			};

		public TimeSpan? StartTime
        {
            get => this.startTime;

            set
            {
                var previousStartTime = this.startTime;

                if (this.startTime != value)
                {
                    SetProperty(ref this.startTime, value);

                    // Rebuilds the dropdown on the new value's quarter-hour offset, so an off-grid
                    // time such as 10:20 still appears as an item.
                    if (this.startTime.HasValue && !StartClockItems.Contains(this.startTime.Value))
                    {
						FillClockItems(StartClockItems, this.startTime.Value);
					}

                    if (value.HasValue && previousStartTime.HasValue && EndTime.HasValue)
                    {
						// Shifts the end time by the start's delta and wraps across midnight.
						// Start 10:00→11:00 with end 23:30 gives 24:30, so the end date moves
						// forward a day and the end becomes 00:30. Start 10:00→9:00 with end 00:30
						// gives -00:30, so the end date moves back a day and the end becomes
						// 23:30.
						TimeSpan endTimeRaw = EndTime.Value.Add(value.Value.Subtract(previousStartTime.Value));
						DateTime? endDate = EndDate;

						if (endTimeRaw.Days > 0)
						{
							endDate = EndDate?.AddDays(1);
							endTimeRaw = endTimeRaw.Subtract(new TimeSpan(1, 0, 0, 0));
						}

						if (endTimeRaw.Hours < 0 || endTimeRaw.Minutes < 0)
						{
							endDate = EndDate?.AddDays(-1);
							endTimeRaw = endTimeRaw.Add(new TimeSpan(1, 0, 0, 0));
						}

						// The end time is set before the end date, and both rest on the end date
						// read before this change.
						EndTime = endTimeRaw;
						EndDate = endDate;
                    }
                }
            }
        }

        public TimeZoneInfo StartTimeZone
        {
            get => this.startTimeZone;

            set
			{
				var savedStartTimeZone = this.startTimeZone;
				this.startTimeZone = value;
				RaisePropertyChanged("StartTimeZone");

				// The end zone follows the start only while they were the same, which keeps a
				// separately chosen end zone.
				if (EndTimeZone.Id == savedStartTimeZone.Id)
					EndTimeZone = StartTimeZone;
			}
        }

        public DateTime? EndDate
        {
            get => this.end;

            set
            {
                if (this.end != value)
                {
                    this.end = value;
                    RaisePropertyChanged("EndDate");
                }
            }
        }

        public TimeSpan? EndTime
        {
            get => this.endTime;

            set
            {
                if (this.endTime != value)
                {
                    SetProperty(ref this.endTime, value);

					if (this.endTime.HasValue && !EndClockItems.Contains(this.endTime.Value))
					{
						FillClockItems(EndClockItems, this.endTime.Value);
					}
				}
            }
        }

        public TimeZoneInfo EndTimeZone
        {
            get => this.endTimeZone;

            set
            {
                this.endTimeZone = value;
                RaisePropertyChanged("EndTimeZone");
            }
        }

        public bool IsAllDay
        {
            get => this.isAllDay;

            set
            {
                // The change is worked out before the field is overwritten, so the day shift below
                // runs once per actual toggle.
                var isAllDayChange = this.isAllDay != value;

                this.isAllDay = value;

                if (this.isAllDay)
                {
                    // The timezone-selection flag is remembered when all-day turns on and restored
                    // when it turns off.
                    this.savedTimezonesSelectionActive = IsTimezonesSelectionActive;
                    IsTimezonesSelectionActive = false;
                }
                else
                {
                    IsTimezonesSelectionActive = this.savedTimezonesSelectionActive;
                }

                // A midnight end means "through the previous day" in all-day mode. An end at the
                // 5th 00:00 shows as the 4th when switching on, and goes back to the 5th when
                // switching off. This matches the extra day added to all-day ends in
                // GetTimeViewModelDataUtcInternal.
                if (isAllDayChange && EndDate != null && EndTime == TimeSpan.Zero)
                {
                    EndDate = EndDate.Value.AddDays(IsAllDay ? -1 : 1);
                }

                RaisePropertyChanged("IsAllDay");
            }
        }

        public bool IsTimezonesSelectionActive
        {
            get => this.isTimezonesSelectionActive;

            set
            {
                this.isTimezonesSelectionActive = value;
                RaisePropertyChanged("IsTimezonesSelectionActive");
            }
        }

        /// <summary>
        /// Cleared and refilled with one day of 15-minute steps aligned to the given time. 10:20
        /// first reduces to 00:05, then gives 00:05, 00:20 … 23:50, which is 96 items. A time of
        /// zero gives 00:00 … 23:45.
        /// </summary>
        private static void FillClockItems(ICollection<TimeSpan> collection, TimeSpan timeSpan)
        {
            collection.Clear();

            var span = timeSpan;

            while (span.TotalMinutes >= 15)
            {
                span = span.Subtract(new TimeSpan(0, 0, 15, 0));
            }

            while (span.TotalDays < 1)
            {
                collection.Add(span);

                span = span.Add(new TimeSpan(0, 0, 15, 0));
            }
        }

		public TimeViewModelData GetTimeViewModelDataUtc() =>
			GetTimeViewModelDataUtcInternal(StartDate, EndDate, StartTime, EndTime, StartTimeZone, EndTimeZone, IsAllDay);

		/// <summary>
		/// Reads the values captured in InitialProperties, so the casts rely on the keys and types
		/// that ChangeableProperties supplies.
		/// </summary>
		public TimeViewModelData GetInitialTimeViewModelDataUtc()
		{
			// Use initial properties
			var isAllDay = (bool)InitialProperties["IsAllDay"];
			var startDate = (DateTime?)InitialProperties["StartDate"];
			var startTime = (TimeSpan?)InitialProperties["StartTime"];
			var startTimeZoneInfo = (TimeZoneInfo)InitialProperties["StartTimeZone"];
			var endDate = (DateTime?)InitialProperties["EndDate"];
			var endTime = (TimeSpan?)InitialProperties["EndTime"];
			var endTimeZoneInfo = (TimeZoneInfo)InitialProperties["EndTimeZone"];

			return GetTimeViewModelDataUtcInternal(startDate, endDate, startTime, endTime, startTimeZoneInfo, endTimeZoneInfo, isAllDay);
		}

		/// <summary>
		/// Requires both dates and, unless all-day, both times and zones to be set, because it
		/// reads Value and Id directly. All-day results carry no zone ids and use an exclusive end
		/// at the following midnight, so an event ending on the 4th ends at the start of the 5th.
		/// Other results convert each wall-clock moment from its own zone to UTC.
		/// </summary>
		private static TimeViewModelData GetTimeViewModelDataUtcInternal(
			DateTime? startDate,
			DateTime? endDate,
			TimeSpan? startTime,
			TimeSpan? endTime,
			TimeZoneInfo startZoneInfo,
			TimeZoneInfo endZoneInfo,
			bool isAllDay)
		{
			string startTimezoneId, endTimezoneId;
			long startTimeTicks, endTimeTicks;

			if (isAllDay)
			{
				startTimezoneId = endTimezoneId = null;
				startTimeTicks = startDate.Value.Date.Ticks;
				endTimeTicks = endDate.Value.Date.AddDays(1d).Ticks;
			}
			else
			{
				DateTime start = DateTime.SpecifyKind(startDate.Value.Add(startTime.Value), DateTimeKind.Unspecified);
				DateTime end = DateTime.SpecifyKind(endDate.Value.Add(endTime.Value), DateTimeKind.Unspecified);

				startTimeTicks = start.ToUtc(startZoneInfo.Id).Ticks;
				startTimezoneId = startZoneInfo.Id;

				endTimeTicks = end.ToUtc(endZoneInfo.Id).Ticks;
				endTimezoneId = endZoneInfo.Id;
			}

			return new TimeViewModelData(startTimeTicks, endTimeTicks, startTimezoneId, endTimezoneId, isAllDay);
		}

		/// <summary>
		/// Returns the first failing check in a fixed order: start date, end date, then both times
		/// when not all-day, then ordering. A null result means the values can be converted.
		/// </summary>
		public Notification GetErrorNotification()
        {
            if (StartDate == null)
            {
                return new Notification(OfficeStrings.OSM_Calendar_Appointment_InvalidData_Title,
                    OfficeStrings.OSM_Calendar_EmptyOrInvalidStartDateMessage);
            }

            if (EndDate == null)
            {
                return new Notification(OfficeStrings.OSM_Calendar_Appointment_InvalidData_Title,
                    OfficeStrings.OSM_Calendar_EmptyOrInvalidEndDateMessage);
            }

            if (!IsAllDay)
            {
                if (StartTime == null)
                {
                    return new Notification(OfficeStrings.OSM_Calendar_Appointment_InvalidData_Title,
                        OfficeStrings.OSM_Calendar_EmptyOrInvalidStartTimeMessage);
                }

                if (EndTime == null)
                {
                    return new Notification(OfficeStrings.OSM_Calendar_Appointment_InvalidData_Title,
                        OfficeStrings.OSM_Calendar_EmptyOrInvalidEndTimeMessage);
                }
            }

            // Compares dates only in all-day mode, otherwise each moment converted from its own zone.
            // This runs only after the null checks above, because these values read Value.
            if (IsAllDay
                ? StartDateTime > EndDateTime
                : ToLocalDateTime(StartDate.Value, StartTime.Value, StartTimeZone) > ToLocalDateTime(EndDate.Value, EndTime.Value, EndTimeZone))
            {
                return new Notification(OfficeStrings.OSM_Calendar_Appointment_InvalidData_Title,
                    OfficeStrings.OSM_Calendar_InvalidEndTimeMessage);
            }

            return null;
        }

        /// <summary>
        /// Throws if StartDate is null, or if StartTime is null outside all-day mode, because it
        /// reads Value. This also holds for EndDateTime.
        /// </summary>
        public DateTime StartDateTime => IsAllDay ? StartDate.Value.Date : DateTime.SpecifyKind(StartDate.Value.Add(StartTime.Value), DateTimeKind.Unspecified);

		public DateTime EndDateTime => IsAllDay ? EndDate.Value.Date : DateTime.SpecifyKind(EndDate.Value.Add(EndTime.Value), DateTimeKind.Unspecified);

		/// <summary>
		/// Brings a moment from its own zone into local time, so starts and ends in different zones
		/// can be compared.
		/// </summary>
		private static DateTime ToLocalDateTime(DateTime date, TimeSpan time, TimeZoneInfo timeZoneInfo) =>
			OfficeSuite.Organizer.Core.DateTimeExtensions.ToLocal(DateTime.SpecifyKind(date.Add(time), DateTimeKind.Unspecified), timeZoneInfo.Id);

		/// <summary>
		/// The initial snapshot is copied as well, so the clone reports the same changes relative
		/// to the same baseline.
		/// </summary>
		public AppointmentTimeViewModel Clone()
        {
            var timeViewModel = new AppointmentTimeViewModel(this.localization, logger);
			timeViewModel.CopyFrom(this);

			CopyInitialPropertiesTo(timeViewModel);

			return timeViewModel;
        }

        /// <summary>
        /// The dates are copied before the times, so the start date setter shifts the end date
        /// before the end date is overwritten. EndDate is copied again last, because the start time
        /// and IsAllDay setters may move it by a day.
        /// </summary>
        public void CopyFrom(AppointmentTimeViewModel other)
        {
            this.StartDate = other.StartDate;
            this.EndDate = other.EndDate;
            this.StartTime = other.StartTime;
            this.EndTime = other.EndTime;
            this.StartTimeZone = other.StartTimeZone;
            this.EndTimeZone = other.EndTimeZone;
            this.IsAllDay = other.IsAllDay;
            this.EndDate = other.EndDate;
            // Copied last because the IsAllDay setter above overwrites this flag.
            this.IsTimezonesSelectionActive = other.IsTimezonesSelectionActive;
        }

        /// <summary>
        /// Compares the seven tracked values; IsTimezonesSelectionActive is not part of equality.
        /// </summary>
        public bool Equals(AppointmentTimeViewModel? other)
        {
            if (other is { })
            {
                if (other.StartDate == this.StartDate
                    && other.StartTime == this.StartTime
                    && other.EndDate == this.EndDate
                    && other.EndTime == this.EndTime
                    && other.StartTimeZone.Equals(this.StartTimeZone)
                    && other.EndTimeZone.Equals(this.EndTimeZone)
                    && other.IsAllDay == this.IsAllDay)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
