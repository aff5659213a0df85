/*
 * Styles time-ruler tick lines by tick type, giving major ticks MajorTickLineStyle and all other
 * ticks MinorTickLineStyle. It leaves every container that is not a TimeRulerLine to the base
 * selector.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace OfficeSuite.Calendar.Wpf.Appointments
{
	public class TimeRulerItemStyleSelector : OrientedTimeRulerItemStyleSelector
	{
		public Style MinorTickLineStyle { get; set; }

		public Style MajorTickLineStyle { get; set; }

		public override Style SelectStyle(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition)
		{
			if (container is TimeRulerLine)
			{
				// Items inside a TimeRulerLine are expected to be TickData.
				var data = item as TickData;
				if (data.Type == TickType.Major)
				{
					return this.MajorTickLineStyle;
				}
				else
				{
					return this.MinorTickLineStyle;
				}
			}

			return base.SelectStyle(item, container, activeViewDefinition);
		}
	}
}
