/*
 * Styles schedule-view special slots by view alone: month view gets DefaultMonthViewItemStyle and
 * every other view gets NonworkingHourStyle, whatever the slot item is.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace OfficeSuite.Calendar.Wpf.Appointments
{
	public class SpecialSlotStyleSelector : ScheduleViewStyleSelector
	{
		public System.Windows.Style NonworkingHourStyle { get; set; }
		public System.Windows.Style DefaultMonthViewItemStyle { get; set; }

		public override System.Windows.Style SelectStyle(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition)
		{
			if (activeViewDefinition is MonthViewDefinition)
			{
				return this.DefaultMonthViewItemStyle;
			}
			return this.NonworkingHourStyle;
		}
	}
}
