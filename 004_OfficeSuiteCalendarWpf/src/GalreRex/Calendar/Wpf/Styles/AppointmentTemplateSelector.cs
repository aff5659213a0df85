/*
 * Picks a template for each occurrence. AppointmentTemplate is used only for a non-all-day
 * appointment in month view; AllDayAppointmentTemplate is used in every other case, including
 * every view but month view.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using System.Windows;

namespace GalreRex.Calendar.Wpf.Styles
{
	class AppointmentTemplateSelector : ScheduleViewDataTemplateSelector
	{
		public DataTemplate AppointmentTemplate { get; set; }
		public DataTemplate AllDayAppointmentTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition)
		{
			var occurrence = item as Occurrence;
			if (!(activeViewDefinition is MonthViewDefinition) || occurrence.Appointment.IsAllDayEvent)
			{
				return this.AllDayAppointmentTemplate;
			}

			return AppointmentTemplate;
		}
	}
}
