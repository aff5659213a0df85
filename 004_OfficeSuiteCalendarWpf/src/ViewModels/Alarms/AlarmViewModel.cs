/*
 * Presents one pending alarm for a calendar event. It reads the event details from the
 * configuration service, formats when the event happens in the localization culture, and lets the
 * user snooze or dismiss the alarm through the owning calendar account. A minute tick from the
 * time-changed service re-raises the time-dependent properties so bindings refresh. After either
 * command acts, the configuration's callback is invoked with this view model.
 */
using System.Globalization;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Alarms;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Commands;
using Prism.Mvvm;
using IDateTimeFormatterService = OfficeSuite.Organizer.Wpf.ServiceInterfaces.IDateTimeFormatterService;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Alarms
{
    public class AlarmViewModel : BindableBase
    {
        private readonly IAlarmViewModelConfigurationService _configuration;
        private readonly IDateTimeFormatterService _relativeTimeService;
        private readonly ICalendarApplication _application;
        private readonly ILocalizationService _localization;
        private readonly Lazy<DelegateCommand> _snoozeCommand;
        private readonly Lazy<DelegateCommand> _dismissCommand;
        private string _alarmTitle;
        private bool _isAlarmSelected;

        public AlarmViewModel(
            IAlarmViewModelConfigurationService configuration,
            IDateTimeFormatterService relativeTimeService,
            ICalendarApplication application,
            ITimeChangedService timeChangedService,
            ILocalizationService localization)
        {
            _configuration = configuration;
            _relativeTimeService = relativeTimeService;
            _application = application;
            _localization = localization;

            // The relative-time texts and the upcoming and ongoing flags are refreshed only when
            // this event fires.
            timeChangedService.MinuteChanged += TimeChangedNotifierOnMinuteChanged;

            // The title starts as the event summary and is not updated from the configuration
            // afterwards.
            _alarmTitle = configuration.Alarm.EventSummary;

            // Commands are built on first access. Each runs the account action first and then the
            // configuration callback, even when the account can't be found or no snooze is set.
            _snoozeCommand = new Lazy<DelegateCommand>(() =>
            {
                return new DelegateCommand(() =>
                {
                    Snooze();

                    configuration.OnDimissOrSnoozeCommand.Invoke(this);
                });
            });

            _dismissCommand = new Lazy<DelegateCommand>(() =>
            {
                return new DelegateCommand(() =>
                {
                    Dismiss();

                    configuration.OnDimissOrSnoozeCommand.Invoke(this);
                });
            });
        }

        public string AlarmTitle
        {
            get => _alarmTitle;
            set
            {
                // The equality check avoids raising a change notification when the same title is
                // set again.
                if (!string.Equals(_alarmTitle, value))
                {
                    _alarmTitle = value;
                    RaisePropertyChanged(nameof(AlarmTitle));
                }
            }
        }

        public ulong EventId => _configuration.Alarm.EventId;

        public long EventRecurrenceId => _configuration.Alarm.RecurrenceId;

        /// <summary>
        /// All-day times are stored as wall-clock values, so their ticks are taken as local time
        /// unchanged. Other events are converted from UTC to the local time zone.
        /// </summary>
        public DateTime EventStartDate => _configuration.Alarm.IsAllDay
            ? new DateTime(_configuration.Alarm.EventStartDateUtc.Ticks, DateTimeKind.Local)
            : _configuration.Alarm.EventStartDateUtc.FromUtcToLocalTimeZone();

        public DateTime EventEndDate => _configuration.Alarm.IsAllDay
            ? new DateTime(_configuration.Alarm.EventEndDateUtc.Ticks, DateTimeKind.Local)
            : _configuration.Alarm.EventEndDateUtc.FromUtcToLocalTimeZone();

        public string ComponentIdentifier => _configuration.Alarm.ComponentIdentifier;

        public ulong FolderId => _configuration.Alarm.FolderId;

        public string RelativeTime => GetRelativeTime();

        public bool IsUpcoming => EventStartDate > DateTime.Now;

        /// <summary>
        /// Both checks compare with the local clock; an event exactly at its start or end moment
        /// counts as ongoing.
        /// </summary>
        public bool IsOngoing
        {
            get
            {
                var isOngoing = false;

                var now = DateTime.Now;

                if (EventStartDate <= now && now <= EventEndDate)
                {
                    isOngoing = true;
                }

                return isOngoing;
            }
        }

        public string RelativeTimeToEvent => _relativeTimeService.GetRelativeTimeRemainingToDate(EventStartDate);

        public DelegateCommand SnoozeCommand => _snoozeCommand.Value;

        public DelegateCommand DismissCommand => _dismissCommand.Value;

        public IAlarmViewModelConfigurationService Configuration => _configuration;

        /// <summary>
        /// Builds an edit notification for this occurrence. A zero recurrence id is replaced by the
        /// event's UTC start ticks.
        /// </summary>
        public EditEventNotification OpenAppointmentEditorNotification => new EventNotificationData()
        {
            Account = Account?.Account,
            EventId = EventId,
            RecurrenceId = EventRecurrenceId == 0 ? _configuration.Alarm.EventStartDateUtc.Ticks : EventRecurrenceId
        }.GetEditEventNotification(RecurrencePreference.Occurrence);

        /// <summary>
        /// Looked up on each access. It is null when the application has no calendar account for
        /// the configured account, which makes Snooze and Dismiss do nothing.
        /// </summary>
        private ICalendarAccount? Account => _application.GetAccount<ICalendarAccount>(_configuration.Account);

        public void Snooze()
        {
            // Snoozes only when the configured snooze option has a value, passing that value along
            // with the event's UTC start.
            if (_configuration.AlarmSnooze.Snooze is { } snooze)
            {
                Account?.Alarms.SnoozeAlarm(_configuration.Alarm.EventId, snooze.Value, _configuration.Alarm.EventStartDateUtc);
            }
        }

        public void Dismiss()
        {
            Account?.Alarms.DismissAlarm(_configuration.Alarm.EventId);
        }

        private void TimeChangedNotifierOnMinuteChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(RelativeTimeToEvent));
            RaisePropertyChanged(nameof(RelativeTime));
            RaisePropertyChanged(nameof(IsUpcoming));
            RaisePropertyChanged(nameof(IsOngoing));
        }

        private string GetRelativeTime()
        {
            CultureInfo cultureInfo = _localization.CultureInfo;

            // AbbreviatedDayNames starts with Sunday, matching DayOfWeek's numbering, so the enum
            // can index it directly.
            string[] days = cultureInfo.DateTimeFormat.AbbreviatedDayNames;

            string relativeTimeText;

            DateTimeFormatInfo format = cultureInfo.DateTimeFormat;

            if (_configuration.Alarm.IsAllDay)
            {
                // All-day ends are exclusive, so one day is subtracted. An event from day D ending
                // on D+1 shows just D, and one ending on D+3 shows D through D+2. Equal start and
                // end dates also count as one day.
                if (EventStartDate.Date == EventEndDate.AddDays(-1).Date || EventStartDate.Date == EventEndDate.Date)
                {
                    relativeTimeText = $"{days[(int)EventStartDate.DayOfWeek]} {EventStartDate.ToString(format.ShortDatePattern, cultureInfo)}";
                }
                else
                {
                    var eventStartDay = days[(int)EventStartDate.DayOfWeek];
                    var eventEndDay = days[(int)EventEndDate.AddDays(-1).DayOfWeek];

                    relativeTimeText = $"{eventStartDay} {EventStartDate.ToString(format.ShortDatePattern, cultureInfo)} - {eventEndDay} {EventEndDate.AddDays(-1).ToString(format.ShortDatePattern, cultureInfo)}";
                }
            }
            else
            {
                // Timed events on a single date show the date once with a start and end time;
                // otherwise both ends show weekday, date and time.
                if (EventStartDate.Date == EventEndDate.Date)
                {
                    relativeTimeText = $"{days[(int)EventStartDate.DayOfWeek]} {EventStartDate.ToString(format.ShortDatePattern, cultureInfo)}  {EventStartDate.ToString(format.ShortTimePattern, cultureInfo)} - {EventEndDate.ToString(format.ShortTimePattern, cultureInfo)}";
                }
                else
                {
                    var timeStartDay = days[(int)EventStartDate.DayOfWeek];
                    var timeEndDay = days[(int)EventEndDate.DayOfWeek];

                    relativeTimeText = $"{timeStartDay} {EventStartDate.ToString(format.ShortDatePattern, cultureInfo)} {EventStartDate.ToString(format.ShortTimePattern, cultureInfo)} - {timeEndDay} {EventEndDate.ToString(format.ShortDatePattern, cultureInfo)} {EventEndDate.ToString(format.ShortTimePattern, cultureInfo)}";
                }
            }

            return relativeTimeText;
        }
    }
}
