/*
 * Chooses a style for each appointment item, with two checks in order. An all-day appointment gets
 * HorizontalAppointmentStyle in every view, including month view. Any other appointment gets
 * MonthViewNonAllDayAppointmentStyle under a month view and VerticalAppointmentStyle elsewhere.
 */
using GalreRex.Calendar.Wpf.ViewModels;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace GalreRex.Calendar.Wpf.Styles
{
	class AppointmentStyleSelector : OrientedAppointmentItemStyleSelector
	{
		public Style HorizontalAppointmentStyle { get; set; }
		public Style VerticalAppointmentStyle { get; set; }
		public Style MonthViewNonAllDayAppointmentStyle { get; set; }

		public override Style SelectStyle(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition)
		{
			var calendarAppointment = (item as CalendarAppointment);
			if (calendarAppointment.IsAllDayEvent)
			{
				return HorizontalAppointmentStyle;
			}
			if (activeViewDefinition is MonthViewDefinition)
			{
				return MonthViewNonAllDayAppointmentStyle;
			}
			return VerticalAppointmentStyle;
		}
	}
}
