/*
 * Carries an alarm occurrence, its account, the snooze view model and a dismiss-or-snooze
 * callback, all fixed at construction and exposed read-only; the callback is only stored here and
 * never invoked.
 */
using System;
using OfficeSuite.Calendar.Core.Alarms;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Alarms;
using OfficeSuite.Calendar.Wpf.ViewModels.Alarms;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Calendar.Wpf.Services.Alarms;

internal class AlarmViewModelConfigurationService : IAlarmViewModelConfigurationService
{
    public AlarmViewModelConfigurationService(
        CalendarAlarmOccurrence alarm,
        Account account,
        AlarmSnoozeViewModel alarmSnooze,
        Action<AlarmViewModel> onDimissOrSnooze)
    {
        Alarm = alarm;
        Account = account;
        AlarmSnooze = alarmSnooze;
        OnDimissOrSnoozeCommand = onDimissOrSnooze;
    }

    public Account Account { get; }

    public CalendarAlarmOccurrence Alarm { get; }

    public AlarmSnoozeViewModel AlarmSnooze { get; }

    public Action<AlarmViewModel> OnDimissOrSnoozeCommand { get; }
}
