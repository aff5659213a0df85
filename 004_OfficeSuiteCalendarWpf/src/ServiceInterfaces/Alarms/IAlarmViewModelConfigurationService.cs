namespace OfficeSuite.Calendar.Wpf.ServiceInterfaces.Alarms
{
    using System;
    using OfficeSuite.Calendar.Core.Alarms;
    using OfficeSuite.Calendar.Wpf.ViewModels.Alarms;
    using OfficeSuite.Organizer.Common.Data;

    /// <summary>
    /// Defines the members for a service that configures view models.
    /// </summary>
    public interface IAlarmViewModelConfigurationService
    {
        /// <summary>
        /// Gets the account.
        /// </summary>
        /// <value>The account.</value>
        Account Account { get; }


        /// <summary>
        /// Gets the alarm.
        /// </summary>
        /// <value>The alarm.</value>
        CalendarAlarmOccurrence Alarm { get; }

        /// <summary>
        /// Gets the alarm snooze.
        /// </summary>
        /// <value>The alarm snooze.</value>
        AlarmSnoozeViewModel AlarmSnooze { get; }

        /// <summary>
        /// Gets the command invoked when the alarm view model is dismissed or snoozed.
        /// </summary>
        /// <value>The command.</value>
        Action<AlarmViewModel> OnDimissOrSnoozeCommand { get; }
    }
}
