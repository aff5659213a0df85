/*
 * Picks the style for each appointment: all-day items get the horizontal style, timed items
 * lasting 24 hours or more or shown in month view get the month-view style, and the rest get the
 * vertical one.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Appointments;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Calendar.Wpf.Appointments
{
	public class AppointmentStyleSelector : OrientedAppointmentItemStyleSelector
	{
		public Style HorizontalAppointmentStyle { get; set; }

		public Style VerticalAppointmentStyle { get; set; }

		public Style MonthViewNonAllDayAppointmentStyle { get; set; }

		public override Style SelectStyle(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition)
		{
			var appointment = item as IAppointment;

			if (appointment.IsAllDayEvent)
			{
				return HorizontalAppointmentStyle;
			}

			// Example: 09:00 to 09:00 the next day is exactly 24 hours, so it takes this style in
			// any view.
			if (appointment.End - appointment.Start >= TimeSpan.FromHours(24))
			{
				return MonthViewNonAllDayAppointmentStyle;
			}

			if (activeViewDefinition is MonthViewDefinition)
			{
				return MonthViewNonAllDayAppointmentStyle;
			}

			return VerticalAppointmentStyle;
		}
	}
}
