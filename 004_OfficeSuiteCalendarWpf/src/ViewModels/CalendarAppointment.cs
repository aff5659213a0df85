/*
 * Represents a calendar item as a ScheduleView appointment and adds calendar data to it: colour,
 * account, folder, invitee state, show-as state and recurrence identifiers. Items come in through
 * the constructor or UpdateFrom, which map an ITelerikAppointmentData record onto the appointment,
 * and are cloned through Copy and CopyFrom. Each added property stores its value on the object
 * returned by Storage<CalendarAppointment>() and raises a change notification only when that value
 * changes. All-day items keep an inclusive End, and TrueEndDateTime converts it to and from an
 * exclusive end. A recurring master enumerates itself and then its exception appointments, and
 * each exception's RecurrenceId holds the ticks of the occurrence it replaces.
 */
namespace OfficeSuite.Calendar.Wpf.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using OfficeSuite.Calendar.AccountsApi.Constants;
    using OfficeSuite.Calendar.AccountsApi.Enums;
    using OfficeSuite.Calendar.AccountsApi.Extensions;
    using OfficeSuite.Calendar.Common.Constants;
    using OfficeSuite.Calendar.Common.Enums;
    using OfficeSuite.Calendar.Core;
    using OfficeSuite.Calendar.Wpf.Enums;
    using OfficeSuite.Calendar.Wpf.Models;
    using OfficeSuite.Calendar.Wpf.Models.Dto;
    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Common.Enums;
    using OfficeSuite.Organizer.Wpf.Enums;
    using Telerik.Windows.Controls.ScheduleView;

    /// <summary>
    /// Enumerating an instance yields the item itself and then its exception appointments, so a
    /// master can be passed wherever a sequence of appointments is expected.
    /// </summary>
    public class CalendarAppointment : Appointment,
        IRecurrenceAccessor,
        OfficeSuite.Organizer.Wpf.Data.IAppointmentData,
        IEnumerable<OfficeSuite.Organizer.Wpf.Data.IAppointmentData>,
        IEnumerable,
        IEnumerable<IAppointment>,
        IEnumerable<CalendarAppointment>
    {
        /// <summary>
        /// Backing values for the added properties; the accessors read and write them on the
        /// Storage&lt;CalendarAppointment&gt;() instance rather than directly on this one.
        /// </summary>
        private TimeZoneInfo endTimeZone;
        private AppointmentShowAsType showAs;
        private string color;
        private ICalendarApplication application;
        private AppointmentInviteeStateType inviteeStatus;
        private string componentIdentifier;
        private ulong databaseIdentifier;
        private ulong? folderId;
        private Account account;
        private bool hasInvitees;
        private bool hasReminders;

        public CalendarAppointment()
        {
            // The end time zone starts out equal to the time zone inherited from the base
            // appointment.
            this.endTimeZone = this.TimeZone;
        }

        public CalendarAppointment(
            ITelerikAppointmentData appointment,
            ICalendarApplication application,
            string color,
            bool isCurrentUserPrincipal,
            AppointmentInviteeStateType attendeeStatus,
            bool hasInvitees,
            bool isMeeting)
        {
            // CopyFrom carries this application reference over to copies.
            this.application = application;
            this.UpdateFrom(appointment, color, isCurrentUserPrincipal, attendeeStatus, hasInvitees, isMeeting);
        }

        public AppointmentInviteeStateType InviteeStatus
        {
            get
            {
                return this.Storage<CalendarAppointment>().inviteeStatus;
            }

            set
            {
                // The setter compares with the stored value first, so assigning an equal value
                // raises no PropertyChanged; the other storage-backed properties below follow the
                // same pattern.
                var storage = this.Storage<CalendarAppointment>();
                if (storage.inviteeStatus != value)
                {
                    storage.inviteeStatus = value;
                    this.OnPropertyChanged(() => this.InviteeStatus);
                }
            }
        }

        public IEnumerable<CalendarAppointment> OverridenOccurrences
        {
            get
            {
                // Each step is null-tolerant, so an item with no rule or no exception list yields
                // an empty list; exceptions without a CalendarAppointment are dropped by OfType.
                return this.RecurrenceRule?.Exceptions?.Select(x => x.Appointment)?.OfType<CalendarAppointment>() ?? new List<CalendarAppointment>();
            }
        }

        public IEnumerable<CalendarAppointment> Occurrences
        {
            get
            {
                // Lazy sequence: the item itself comes first, then each overridden occurrence in
                // the order the rule lists them.
                yield return this;
                foreach (CalendarAppointment exception in this.OverridenOccurrences)
                {
                    yield return exception;
                }
            }
        }

        internal DateTime TrueEndDateTime
        {
            get
            {
                // For all-day items, End is inclusive and this adds a day to make it exclusive:
                // with Start and End both at midnight of day D, the true end is midnight of day
                // D+1. Timed items return End unchanged.
                if (this.IsAllDayEvent && this.End >= this.Start)
                {
                    return this.End.AddDays(1);
                }
                else
                {
                    return this.End;
                }
            }

            set
            {
                // Reverses the getter for all-day items: a true end at midnight of D+1 after a
                // Start at midnight of D is stored as End at midnight of D. A value not after
                // Start is stored as given.
                if (this.IsAllDayEvent && value > this.Start)
                {
                    value = value.AddDays(-1);
                }
                
                this.End = value;
            }
        }

        public string ComponentIdentifier
        {
            get
            {
                return this.Storage<CalendarAppointment>().componentIdentifier;
            }

            set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.componentIdentifier != value)
                {
                    storage.componentIdentifier = value;
                    this.OnPropertyChanged(() => this.ComponentIdentifier);
                }
            }
        }

        public ulong DatabaseIdentifier
        {
            get
            {
                return this.Storage<CalendarAppointment>().databaseIdentifier;
            }

            set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.databaseIdentifier != value)
                {
                    storage.databaseIdentifier = value;
                    this.OnPropertyChanged("DatabaseIdentifier");
                }
            }
        }

        public string Color
        {
            get
            {
                return this.Storage<CalendarAppointment>().color;
            }

            set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.color != value)
                {
                    storage.color = value;
                    this.OnPropertyChanged("Color");
                }
            }
        }

        public ulong? FolderId
        {
            get
            {
                return this.Storage<CalendarAppointment>().folderId;
            }

            set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.folderId != value)
                {
                    storage.folderId = value;
                    this.OnPropertyChanged("FolderId");
                }
            }
        }

        public Account Account
        {
            get
            {
                return this.Storage<CalendarAppointment>().account;
            }

            set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.account != value)
                {
                    storage.account = value;
                    this.OnPropertyChanged("Account");
                }
            }
        }

        public AppointmentShowAsType ShowAs
        {
            get
            {
                return this.Storage<CalendarAppointment>().showAs;
            }

            set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.showAs != value)
                {
                    storage.showAs = value;
                    this.OnPropertyChanged("ShowAs");
                }
            }
        }

        public bool HasInvitees
        {
            get
            {
                return this.Storage<CalendarAppointment>().hasInvitees;
            }

            set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.hasInvitees != value)
                {
                    storage.hasInvitees = value;
                    this.OnPropertyChanged("HasInvitees");
                }
            }
        }

        public bool HasReminders
        {
            get
            {
                return this.Storage<CalendarAppointment>().hasReminders;
            }

            set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.hasReminders != value)
                {
                    storage.hasReminders = value;
                    this.OnPropertyChanged("HasReminders");
                }
            }
        }

        public bool ContainsDate(DateTime date)
        {
            // True when the occurrence lookup for the given date returns at least one occurrence
            // of this item.
            return this.GetAppointmentOccurencesExperimental(date).Any();
        }

        /// <summary>
        /// Ticks of the occurrence this item replaces; zero marks an item that is not an exception
        /// of a series, as IsOccurrence, IsSingleOccurrence and ExceptionDate rely on.
        /// </summary>
        private long recurrenceId;

        public long RecurrenceId
        {
            get
            {
                return this.Storage<CalendarAppointment>().recurrenceId;
            }

            set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.recurrenceId != value)
                {
                    storage.recurrenceId = value;
                    this.OnPropertyChanged(() => this.RecurrenceId);
                }
            }
        }

        private bool isMeeting;

        public bool IsMeeting
        {
            get
            {
                return this.Storage<CalendarAppointment>().isMeeting;
            }

            set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.isMeeting != value)
                {
                    storage.isMeeting = value;
                    this.OnPropertyChanged(() => this.IsMeeting);
                }
            }
        }

        public DateTime RecurrenceIdDate
        {
            get
            {
                // Reads the stored ticks as a UTC instant; a zero RecurrenceId gives
                // DateTime.MinValue.
                return new DateTime(this.RecurrenceId, DateTimeKind.Utc);
            }
        }

        public DateTime RecurrenceIdDateLocal
        {
            get
            {
                return this.RecurrenceIdDate.FromUtcToLocalTimeZone();
            }
        }

        public override void CopyFrom(IAppointment other)
        {
            // Copying onto itself is skipped entirely.
            if (this != other)
            {
                var source = other as CalendarAppointment;
                if (source != null)
                {
                    this.Color = source.Color;
                    this.IsCurrentUserPrincipal = source.IsCurrentUserPrincipal;
                    this.Account = source.Account;
                    this.FolderId = source.FolderId;
                    this.ComponentIdentifier = source.ComponentIdentifier;
                    this.DatabaseIdentifier = source.DatabaseIdentifier;
                    this.ShowAs = source.ShowAs;
                    // IsAllDayEvent is assigned before TrueEndDateTime, because that setter reads
                    // the all-day flag and Start to decide whether to subtract a day.
                    this.IsAllDayEvent = source.IsAllDayEvent;
                    this.TrueEndDateTime = source.End;
                    this.RecurrenceId = source.RecurrenceId;
                    this.InviteeStatus = source.InviteeStatus;
                    this.LastModified = source.lastModified;
                    this.IsMasterAppointmentAllDay = source.IsMasterAppointmentAllDay;
                    this.HasInvitees = source.HasInvitees;
                    this.HasReminders = source.HasReminders;
                    this.IsMeeting = source.IsMeeting;
                    this.OnlineMeetingJoinUrl = source.OnlineMeetingJoinUrl;
                    this.EventStatus = source.EventStatus;
                    this.application = source.application;
                }

                // The base copy runs after the calendar-specific fields and also handles sources
                // that are not CalendarAppointment.
                base.CopyFrom(other);
            }
        }

        public void UpdateFrom(ITelerikAppointmentData appointment, string color, bool isCurrentUserPrincipal, AppointmentInviteeStateType inviteeStatus, bool hasInvitees, bool isMeeting)
        {
            // copy these first, to avoid resetting the color
            this.UniqueId = appointment.ComponentIdentifier;
            this.Url = appointment.ProtocolIdentifier;
            // IsAllDayEvent and Start are set before TrueEndDateTime because its setter reads
            // both. For example, an all-day record from midnight of D to midnight of D+1 ends up
            // with End at midnight of D.
            this.IsAllDayEvent = appointment.IsAllDay;

            this.Start = appointment.StartDate;
            this.TrueEndDateTime = appointment.EndDate;
            this.Subject = appointment.Subject;
            this.Body = appointment.Body;
            this.Location = appointment.Location;
            // Only the start time zone of the record is applied.
            this.TimeZone = appointment.StartTimeZone;
            this.RecurrenceRule = appointment.RecurenceRule;
            // RecurrenceId is assigned after RecurrenceRule, so a rule change that rewrites the
            // RecurrenceIds of the exception appointments does not overwrite this item's own
            // value.
            this.RecurrenceId = appointment.RecurrenceId;
            this.Color = color;
            this.IsCurrentUserPrincipal = isCurrentUserPrincipal;
            this.ComponentIdentifier = appointment.ComponentIdentifier;
            this.DatabaseIdentifier = appointment.DatabaseIdentifier;
            this.InviteeStatus = inviteeStatus;
            this.EventStatus = appointment.EventStatus;
            this.ShowAs = appointment.ShowAs;
            this.LastModified = appointment.LastModified;
            this.OnlineMeetingJoinUrl = appointment.OnlineMeetingJoinUrl;
            this.IsMasterAppointmentAllDay = appointment.IsMasterAppointmentAllDay;
            this.HasInvitees = hasInvitees;
            this.IsMeeting = isMeeting;
            // Only records whether the record has any reminders; the reminders themselves are not
            // kept.
            this.HasReminders = appointment.Reminders.Any();
        }

        public override IAppointment Copy()
        {
            // Starts from a blank instance so that CopyFrom fills both the calendar fields and the
            // base fields.
            CalendarAppointment appointmentCopy = new CalendarAppointment();
            appointmentCopy.CopyFrom(this);
            return appointmentCopy;
        }

        public void UpdateFrom(OfficeSuite.Organizer.Wpf.Data.IAppointmentData appointmentData)
        {
            // Data of any other type is ignored without error.
            if (appointmentData is CalendarAppointment calendarAppointmentData)
            {
                this.CopyFrom(calendarAppointmentData);
            }
        }

        System.Collections.Generic.IEnumerator<IAppointment> System.Collections.Generic.IEnumerable<IAppointment>.GetEnumerator()
        {
            yield return this;

            // A non-recurring item yields only itself; exception entries without an appointment
            // are skipped.
            if (this.RecurrenceRule != null)
            {
                foreach (var exception in this.RecurrenceRule.Exceptions.Where(e => e.Appointment != null))
                {
                    yield return exception.Appointment;
                }
            }
        }

        public DateTime ExceptionDate
        {
            get
            {
                DateTime exceptionDate = default(DateTime);
                // A zero RecurrenceId means this is not an exception, so its own Start is the
                // date.
                if (this.RecurrenceId == 0)
                {
                    exceptionDate = this.Start;
                }
                else
                {
                    exceptionDate = new DateTime(RecurrenceId, DateTimeKind.Utc);
                    // Ids of all-day series hold date ticks without UTC conversion, matching
                    // CreateException and OnRecurrenceRuleChanged, so only timed series are
                    // converted back to local time.
                    if (!this.IsMasterAppointmentAllDay)
                    {
                        exceptionDate = exceptionDate.FromUtcToLocalTimeZone();
                    }
                }

                return exceptionDate;
            }
        }

        public override bool Equals(IAppointment other)
        {
            // If the other item is not a CalendarAppointment, only the base comparison decides.
            var equals = base.Equals(other);
            var otherCalendarAppointment = other as CalendarAppointment;
            if (otherCalendarAppointment != null)
            {
                // TrueEndDateTime is compared rather than End, so two all-day items with the same
                // inclusive End compare as equal.
                equals = equals &&
                    this.Color == otherCalendarAppointment.Color &&
                    this.IsCurrentUserPrincipal == otherCalendarAppointment.IsCurrentUserPrincipal &&
                    this.Account == otherCalendarAppointment.Account &&
                    this.FolderId == otherCalendarAppointment.FolderId &&
                    this.ComponentIdentifier == otherCalendarAppointment.ComponentIdentifier &&
                    this.DatabaseIdentifier == otherCalendarAppointment.DatabaseIdentifier &&
                    this.ShowAs == otherCalendarAppointment.ShowAs &&
                    this.IsAllDayEvent == otherCalendarAppointment.IsAllDayEvent &&
                    this.TrueEndDateTime == otherCalendarAppointment.TrueEndDateTime &&
                    this.InviteeStatus == otherCalendarAppointment.InviteeStatus &&
                    this.RecurrenceId == otherCalendarAppointment.RecurrenceId &&
                    this.HasInvitees == otherCalendarAppointment.HasInvitees &&
                    this.HasReminders == otherCalendarAppointment.HasReminders &&
                    this.LastModified == otherCalendarAppointment.LastModified &&
                    this.OnlineMeetingJoinUrl == otherCalendarAppointment.onlineMeetingJoinUrl &&
                    this.EventStatus == otherCalendarAppointment.EventStatus;
            }

            return equals;
        }

        public CalendarAppointment CreateException(DateTime start)
        {
            // Only a recurring master can produce an exception.
            if (!this.IsRecurring())
            {
                throw new InvalidOperationException("Appointment is not recurring.");
            }

            var exception = this.RecurrenceRule.CreateExceptionAppointment(this) as CalendarAppointment;

            // Keeps the master's length. For example, a 09:00 to 10:00 master moved to 09:00 on
            // another day ends at 10:00. An all-day master has a one-day true length, so its
            // exception's End equals the new start.
            var duration = exception.TrueEndDateTime - exception.Start;
            exception.Start = start;
            exception.TrueEndDateTime = start.Add(duration);
            // All-day exceptions store the raw local ticks; timed ones store the start converted
            // to UTC. ExceptionDate reverses this.
            exception.RecurrenceId = exception.IsAllDayEvent ? start.Ticks : start.FromLocalToUtcTimeZone().Ticks;
            return exception;
        }

        public void AdjustStartDate()
        {
            // There are two specifics regarding the AdjustStartDate method:
            // 1. AppointmentsPositioningEngine.PrepareEntitiesForPositioning uses it to determine whether
            //   AppointmentOccurrences for this AppointmentModelBase should be created.
            // 2. When the Grid is printed, and all appointments are extended by 3 days (configurable by
            //   modifying the ExtentionDays property of ScheduleViewPrintSettings to prevent long appointments
            //   from being cut-off), appointments falling in to this extended range but are not in the original
            //   range are lost because their AppointmentOccurrences are not created (because of the method).

            if (this.IsRecurring())
            {
                // Projected occurrences might be from appointments which began before the beginning of the range

                var basePattern = this.RecurrenceRule.Pattern;
                // Start and end of the queried range are both the item's own Start, so the lookup
                // returns at most the occurrence at that instant under the pattern.
                var start = this.Start;
                var totalSpanEnd = this.Start;

                var firstOccurrence = basePattern.GetOccurrences(start, totalSpanEnd, this.RecurrenceRule?.Pattern?.RecursUntil ?? DateTime.MaxValue).FirstOrDefault();

                // default(DateTime) from FirstOrDefault means no occurrence was found, and the
                // item is left unchanged.
                if (firstOccurrence != default(DateTime))
                {
                    var duration = this.Duration();

                    // Moves the item to the first occurrence and keeps the length reported by
                    // Duration().
                    this.Start = firstOccurrence;
                    this.End = firstOccurrence.Add(duration);
                }
            }
        }

        public bool IsSingleOccurrence
        {
            get
            {
                // True only for an item that has no recurrence and does not replace an occurrence
                // of a series.
                return !this.IsRecurring() && this.RecurrenceId == 0;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator delegates to the IAppointment sequence: the item itself,
            // then its exception appointments.
            return ((IEnumerable<Telerik.Windows.Controls.ScheduleView.IAppointment>)this).GetEnumerator();
        }

        System.Collections.Generic.IEnumerator<CalendarAppointment> System.Collections.Generic.IEnumerable<CalendarAppointment>.GetEnumerator()
        {
            // OfType works on the non-generic sequence, so this filters the IAppointment
            // enumeration above down to CalendarAppointment entries.
            return this.OfType<CalendarAppointment>().GetEnumerator();
        }

        IEnumerator<OfficeSuite.Organizer.Wpf.Data.IAppointmentData> IEnumerable<OfficeSuite.Organizer.Wpf.Data.IAppointmentData>.GetEnumerator()
        {
            return this.OfType<OfficeSuite.Organizer.Wpf.Data.IAppointmentData>().GetEnumerator();
        }

        protected override void OnRecurrenceRuleChanged(EventArgs args)
        {
            if (this.IsRecurring())
            {
                // convert saved exceptions from utc to local dates
                foreach (var exception in this.RecurrenceRule.Exceptions)
                {
                    // Exceptions whose appointment is not a CalendarAppointment keep their
                    // RecurrenceId as it is.
                    if (exception.Appointment is CalendarAppointment exceptionAppointment)
                    {
                        // The RecurrenceId of each exception is rebuilt from the rule's exception
                        // date. Exceptions of all-day series store raw ticks, and the others store
                        // the date converted from local time to UTC.
                        if (exceptionAppointment.IsMasterAppointmentAllDay)
                        {
                            exceptionAppointment.RecurrenceId = exception.ExceptionDate.Ticks;
                        }
                        else
                        {
                            exceptionAppointment.RecurrenceId = exception.ExceptionDate.FromLocalToUtcTimeZone().Ticks;
                        }
                    }
                }
            }
        }

        private bool isCurrentUserPrincipal;

        public bool IsCurrentUserPrincipal
        {
            get
            {
                // Shows whether the current user is the principal of the item; this value is
                // copied and compared like the other added fields.
                return this.Storage<CalendarAppointment>().isCurrentUserPrincipal;
            }

            set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.isCurrentUserPrincipal != value)
                {
                    storage.isCurrentUserPrincipal = value;
                    this.OnPropertyChanged("IsCurrentUserPrincipal");
                }
            }
        }

        private long lastModified;

        public long LastModified
        {
            get
            {
                return this.Storage<CalendarAppointment>().lastModified;
            }

            // Private setter: it is set only by UpdateFrom and CopyFrom.
            private set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.lastModified != value)
                {
                    storage.lastModified = value;
                    this.OnPropertyChanged("LastModified");
                }
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // A new rule also changes the recurrence-derived properties, so their notifications
            // are raised before the base notification for RecurrenceRule itself.
            if (propertyName == "RecurrenceRule")
            {
                this.OnPropertyChanged("IsRecurrence");
                this.OnPropertyChanged("IsOccurrence");
                this.OnPropertyChanged("RecurrenceId");
                this.OnPropertyChanged("RecurrenceIdDate");
                this.OnPropertyChanged("RecurrenceIdDateLocal");
            }

            base.OnPropertyChanged(propertyName);
        }

        public bool IsRecurrence
        {
            // Reflects whether the item has a recurrence of its own.
            get { return this.IsRecurring(); }
        }

        public bool IsOccurrence
        {
            get
            {
                // Describes the item's role in a series: it replaces an occurrence of some master,
                // which is a different question from whether the item has a rule of its own.
                return this.RecurrenceId != 0;
            }
        }

        private bool isMasterAppointmentAllDay;

        public bool IsMasterAppointmentAllDay
        {
            get
            {
                // Tells ExceptionDate and OnRecurrenceRuleChanged whether RecurrenceId holds raw
                // date ticks instead of UTC ticks.
                return this.Storage<CalendarAppointment>().isMasterAppointmentAllDay;
            }

            set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.isMasterAppointmentAllDay != value)
                {
                    storage.isMasterAppointmentAllDay = value;
                    this.OnPropertyChanged("IsMasterAppointmentAllDay");
                }
            }
        }

        private string onlineMeetingJoinUrl;

        public string OnlineMeetingJoinUrl
        {
            get
            {
                return this.Storage<CalendarAppointment>().onlineMeetingJoinUrl;
            }

            // Private setter: it is set only by UpdateFrom and CopyFrom.
            private set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.onlineMeetingJoinUrl != value)
                {
                    storage.onlineMeetingJoinUrl = value;
                    this.OnPropertyChanged("OnlineMeetingJoinUrl");
                }
            }
        }

        private ParticipationStatus eventStatus;

        public ParticipationStatus EventStatus
        {
            get
            {
                // Copied from the source record and included in equality.
                return this.Storage<CalendarAppointment>().eventStatus;
            }

            set
            {
                var storage = this.Storage<CalendarAppointment>();
                if (storage.eventStatus != value)
                {
                    storage.eventStatus = value;
                    this.OnPropertyChanged("EventStatus");
                }
            }
        }
    }
}
