using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// Selection panel for the month view that rejects selections shorter than MinimumInterval.
    /// </summary>
    internal class MonthsViewSelectionPanel : SelectionPanel
    {
        public MonthsViewSelectionPanel(IHighlightTargetsProvider highlightTargetsProvider, IArrangeRectProvider arrangeInfoProvider, ItemContainerGenerator<DateTimeSpan, Border>.DetachedItemContainerCollection sharedDetachedItemContainers)
            : base(highlightTargetsProvider, arrangeInfoProvider, sharedDetachedItemContainers)
        {
        }

        /// <summary>
        /// Minimum selection length in ticks; the default of zero accepts every selection.
        /// </summary>
        public long MinimumInterval { get; set; }

        // As we know fixed size of days we can check if the selection period is smaller
        // than MinimumInterval by just checking the selection interval duration
        protected override bool ValidateSelectionPeriod(DateTimeSpan selectionPeriod)
            => selectionPeriod.Interval.Ticks >= MinimumInterval;
    }
}
