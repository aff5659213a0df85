/*
 * Limits which selection periods the days view accepts; all other selection behaviour comes from
 * SelectionPanel.
 */
using OfficeSuite.Organizer.Common;

using System;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal class DaysViewSelectionPanel : SelectionPanel
	{
		public DaysViewSelectionPanel(IHighlightTargetsProvider highlightTargetsProvider, IArrangeRectProvider arrangeInfoProvider, ItemContainerGenerator<DateTimeSpan, Border>.DetachedItemContainerCollection sharedDetachedItemContainers) : base(highlightTargetsProvider, arrangeInfoProvider, sharedDetachedItemContainers)
		{
		}

		protected override bool ValidateSelectionPeriod(DateTimeSpan selectionPeriod)
		{
			// A period that starts exactly at midnight is rejected only if it also ends at
			// midnight, e.g. 00:00 to the next 00:00; 00:00 to 09:30 passes.
			if (selectionPeriod.Start.Ticks % TimeSpan.TicksPerDay == 0)
			{
				return selectionPeriod.End.Ticks % TimeSpan.TicksPerDay != 0;
			}

			return true;
		}
	}
}
