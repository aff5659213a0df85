using OfficeSuite.Organizer.Common;
using System;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// Renders highlighted rectangles that indicate working hours. Automatically clips overflow.
    /// </summary>
    class WorkingHoursPanel : HighlightPanel
    {
        public WorkingHoursPanel(
            IHighlightTargetsProvider highlightTargetsProvider,
            IArrangeRectProvider arrangeRectProvider,
            ItemContainerGenerator<DateTimeSpan, Border>.DetachedItemContainerCollection sharedDetachedItemContainers) :
            base(highlightTargetsProvider, arrangeRectProvider, sharedDetachedItemContainers)
        {
            // Highlight rectangles may extend past the panel; clipping keeps them from drawing
            // outside its bounds.
            this.ClipToBounds = true;
        }
    }

    /// <summary>
    /// Default work shift definition: weekdays get the fixed 09:00-17:00 shift,
    /// weekends return <see cref="WorkShift.RestDay"/>.
    /// </summary>
    public class DefaultWorkShiftDefinition : IWorkShiftDefinition
    {
        /// <summary>
        /// One shared instance is returned for every weekday. It starts at 09:00 and lasts 8 hours,
        /// so it ends at 17:00.
        /// </summary>
        static WorkShift workDay = new WorkShift(new TimeOnly(9, 0), TimeSpan.FromHours(8));

        public static DefaultWorkShiftDefinition Default { get; } = new DefaultWorkShiftDefinition();

        /// <summary>
        /// Gets the <see cref="WorkShift"/> for the specified <paramref name="date"/>.
        /// </summary>
        /// <param name="date">The date to query.</param>
        /// <returns>
        /// The standard <see cref="workDay"/> shift for weekdays, or
        /// <see cref="WorkShift.RestDay"/> for weekends.
        /// </returns>
        public WorkShift GetWorkShift(DateOnly date)
        {
            if (!IsWorkDay(date))
            {
                return WorkShift.RestDay;
            }

            return workDay;
        }

        /// <summary>
        /// DayOfWeek runs from Sunday = 0 to Saturday = 6, so Monday through Friday is one
        /// contiguous range that excludes both weekend days.
        /// </summary>
        private bool IsWorkDay(DateOnly date) =>
            date.DayOfWeek >= DayOfWeek.Monday && date.DayOfWeek <= DayOfWeek.Friday;
    }
}
