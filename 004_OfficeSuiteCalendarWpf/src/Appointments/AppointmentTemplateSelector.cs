/*
 * Chooses between the regular and the all-day appointment templates. Timed appointments lasting 24
 * hours or more, and timed ones in month view, get the regular template. All-day events, and timed
 * ones shorter than 24 hours outside month view, get the all-day template.
 */
using System;
using System.Windows;
using OfficeSuite.Calendar.Wpf.Appointments;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Calendar.Wpf.Appointments
{
	class AppointmentTemplateSelector : ScheduleViewDataTemplateSelector
	{
		public DataTemplate AppointmentTemplate { get; set; }
		public DataTemplate AllDayAppointmentTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container,
							ViewDefinitionBase activeViewDefinition)
		{
			// item is expected to be an Occurrence; the cast yields null for anything else.
			var occurrence = item as Occurrence;

			bool isAllDayEvent = occurrence.Appointment.IsAllDayEvent;

			var timeSpan = occurrence.Appointment.End - occurrence.Appointment.Start;
			// Example: a timed appointment from 09:00 to 09:00 the next day spans exactly 24 hours
			// and gets the regular template in any view.
			if (isAllDayEvent == false && timeSpan >= TimeSpan.FromHours(24))
				return this.AppointmentTemplate;

			if ((activeViewDefinition is MonthViewDefinition) && isAllDayEvent == false)
			{
				return this.AppointmentTemplate;
			}

			return this.AllDayAppointmentTemplate;
		}
	}
}
