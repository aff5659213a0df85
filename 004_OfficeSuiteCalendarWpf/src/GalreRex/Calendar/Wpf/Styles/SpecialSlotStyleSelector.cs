/*
 * Gives special slots DefaultMonthViewItemStyle when the active view is a month view and
 * NonworkingHourStyle in every other view; the item and container are not read.
 */
using Telerik.Windows.Controls;
using System.Windows;

namespace GalreRex.Calendar.Wpf.Styles
{
	public class SpecialSlotStyleSelector : ScheduleViewStyleSelector
	{
		public Style NonworkingHourStyle { get; set; }
		public Style DefaultMonthViewItemStyle { get; set; }

		public override Style SelectStyle(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition)
		{
			if (activeViewDefinition is MonthViewDefinition)
			{
				return DefaultMonthViewItemStyle;
			}

			return NonworkingHourStyle;
		}
	}
}
