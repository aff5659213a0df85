/*
 * Styles time-ruler tick lines itself: a TimeRulerLine container gets MajorTickLineStyle for a
 * major tick and MinorTickLineStyle for any other tick type, and every other ruler item goes to
 * the base selector.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace GalreRex.Calendar.Wpf.Styles
{
	public class TimeRulerItemStyleSelector : OrientedTimeRulerItemStyleSelector
	{
		public Style MinorTickLineStyle { get; set; }
		public Style MajorTickLineStyle { get; set; }

		public override Style SelectStyle(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition)
		{
			if (container is TimeRulerLine)
			{
				TickData data = item as TickData;
				if (data.Type == TickType.Major)
				{
					return MajorTickLineStyle;
				}
				return MinorTickLineStyle;
			}
			return base.SelectStyle(item, container, activeViewDefinition);
		}
	}
}
