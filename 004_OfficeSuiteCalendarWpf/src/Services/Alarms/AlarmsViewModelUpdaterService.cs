/*
 * Keeps an alarm set in step with changes to the schedule view's appointment collection. After
 * StartListeningForUpdates, a collection binding calls OnRemove and OnAdded with the changed
 * appointments. Both handlers walk every occurrence of each CalendarAppointment and look up the
 * alarm whose EventId equals the occurrence's DatabaseIdentifier and whose configured account
 * equals the occurrence's account. Removal drops that alarm, while addition only refreshes the
 * title of an alarm that already exists and never creates one.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Wpf.Collections;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Alarms;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Calendar.Wpf.ViewModels.Alarms;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Organizer.Wpf.Data;

namespace OfficeSuite.Calendar.Wpf.Services.Alarms
{
    /// <summary> Keeps the view model of the alarms (<see cref="ObservableAlarmsSet"/>) up-to-date
    ///           with modifications to appointments. </summary>
    internal class AlarmsViewModelUpdaterService : IAlarmsViewModelUpdaterService
    {
        private readonly IScheduleViewDataSource<CalendarAppointment> scheduleViewDataSource;
        private readonly ICalendarApplication application;

        /// <summary>
        /// Holds the binding that attaches the OnRemove and OnAdded handlers; it is kept for the
        /// service's lifetime and never cleared.
        /// </summary>
        private IBinding appointmentsBinding;
        private ObservableAlarmsSet alarms;
        /// <summary>
        /// Set on the first start and never reset, so any later start is ignored.
        /// </summary>
        private bool isActive;

        public AlarmsViewModelUpdaterService(IScheduleViewDataSource<CalendarAppointment> scheduleViewDataSource, 
            ICalendarApplication application)
        {
            this.scheduleViewDataSource = scheduleViewDataSource;
            this.application = application;
            this.isActive = false;
        }
        
        public void StartListeningForUpdates(ObservableAlarmsSet alarmsToUpdate)
        {
            // Only the first call binds and captures the alarm set. A second call with a different
            // set leaves the original set as the one being updated.
            if (!this.isActive)
            {
                this.alarms = alarmsToUpdate;

                this.appointmentsBinding = this.scheduleViewDataSource.Appointments.BindCollectionInstance<CalendarAppointment>()
                    .OnRemove(this.OnRemove)
                    .OnAdd(this.OnAdded);
            }

            this.isActive = true;
        }
        
        private void OnRemove(IEnumerable<IAppointmentData> appointments)
        {
            foreach (CalendarAppointment appointment in appointments.OfType<CalendarAppointment>())
            {
                foreach (CalendarAppointment occurrence in appointment.Occurrences)
                {
                    // Only the first matching alarm is removed per occurrence, so a second alarm
                    // with the same id and account would remain.
                    AlarmViewModel alarm = this.alarms.FirstOrDefault(
                        x => x.EventId == occurrence.DatabaseIdentifier && x.Configuration.Account == occurrence.Account);
                    
                    if (alarm != null)
                    {
                        this.alarms.Remove(alarm);
                    }
                }
            }
        }

        private void OnAdded(IEnumerable<IAppointmentData> appointments)
        {
            foreach (CalendarAppointment appointment in appointments.OfType<CalendarAppointment>())
            {
                foreach (CalendarAppointment occurrence in appointment.Occurrences)
                {
                    AlarmViewModel alarm = this.alarms.FirstOrDefault(x => x.EventId == occurrence.DatabaseIdentifier &&
                                                                          x.Configuration.Account == occurrence.Account);
                    
                    // Only AlarmTitle is refreshed from the occurrence's subject; the other alarm
                    // properties keep their values.
                    if (alarm != null)
                    {
                        alarm.AlarmTitle = occurrence.Subject;
                    }
                }
            }
        }
    }
}
