/*
 * Holds what a single day's appointment list popup shows: the day number, the abbreviated month
 * name, the weekday name and an observable list of appointment proxies. The names come from the
 * localization service's culture. Day, Month and DayOfWeek are read-only dependency properties
 * written once in the constructor. The list object is fixed too, but its contents grow through
 * AddItems, which sorts each batch before appending it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Calendar.Wpf.Popups.Proxies
{
    internal class AppointmentListPopupViewProxy : DependencyObject
    {
        /// <summary>
        /// The key stays private so only this class can replace the collection, while bindings use
        /// the public AppointmentItemsProperty.
        /// </summary>
        private static readonly DependencyPropertyKey AppointmentItemsPropertyKey = DependencyProperty.RegisterReadOnly("AppointmentItems", typeof(ObservableCollection<AppointmentItemProxy>), typeof(AppointmentListPopupViewProxy), new PropertyMetadata(null));
        public static readonly DependencyProperty AppointmentItemsProperty = AppointmentItemsPropertyKey.DependencyProperty;

        /// <summary>
        /// The day of the month; the PropertyMetadata default is 0 until the constructor sets the
        /// value.
        /// </summary>
        private static readonly DependencyPropertyKey DayPropertyKey = DependencyProperty.RegisterReadOnly("Day", typeof(int), typeof(AppointmentListPopupViewProxy), new PropertyMetadata(0));
        public static readonly DependencyProperty DayProperty = DayPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey MonthPropertyKey = DependencyProperty.RegisterReadOnly("Month", typeof(string), typeof(AppointmentListPopupViewProxy), new PropertyMetadata(null));
        public static readonly DependencyProperty MonthProperty = MonthPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey DayOfWeekPropertyKey = DependencyProperty.RegisterReadOnly("DayOfWeek", typeof(string), typeof(AppointmentListPopupViewProxy), new PropertyMetadata(null));
        public static readonly DependencyProperty DayOfWeekProperty = DayOfWeekPropertyKey.DependencyProperty;

        public AppointmentListPopupViewProxy(ILocalizationService localizationService, DateTime dateTime)
        {
            this.AppointmentItems = new ObservableCollection<AppointmentItemProxy>();
            this.Day = dateTime.Day;
            // "MMM" yields the abbreviated month name in the service's culture; the next line
            // takes the full weekday name from the same culture.
            this.Month = dateTime.ToString("MMM", localizationService.CultureInfo);
            this.DayOfWeek = localizationService.CultureInfo.DateTimeFormat.GetDayName(dateTime.DayOfWeek);
        }

        /// <summary>
        /// Puts all-day events first, then sorts by start time, then puts longer appointments
        /// before shorter ones with the same start. For example, two timed items at 09:00 lasting
        /// one and two hours come out two-hour first.
        /// </summary>
        private IEnumerable<AppointmentItemProxy> OrderAppointments(IEnumerable<AppointmentItemProxy> items)
        {
            return items
                .OrderByDescending(i => i.IsAllDayEvent)
                .ThenBy(i => i.Start)
                .ThenByDescending(i => i.Appointment.Duration());
        }

        /// <summary>
        /// Only the incoming batch is sorted. It is appended after the existing items, so items
        /// from separate calls are not merged into one start-time order.
        /// </summary>
        public void AddItems(IEnumerable<AppointmentItemProxy> items)
        {
            var orderedItems = OrderAppointments(items);
            this.AppointmentItems.AddRange(orderedItems);
        }

        public ObservableCollection<AppointmentItemProxy> AppointmentItems
        {
            get { return (ObservableCollection<AppointmentItemProxy>)GetValue(AppointmentItemsProperty); }
            private set { SetValue(AppointmentItemsPropertyKey, value); }
        }

        public int Day
        {
            get { return (int)GetValue(DayProperty); }
            private set { SetValue(DayPropertyKey, value); }
        }

        public string Month
        {
            get { return (string)GetValue(MonthProperty); }
            private set { SetValue(MonthPropertyKey, value); }
        }

        public string DayOfWeek
        {
            get { return (string)GetValue(DayOfWeekProperty); }
            private set { SetValue(DayOfWeekPropertyKey, value); }
        }
    }
}
