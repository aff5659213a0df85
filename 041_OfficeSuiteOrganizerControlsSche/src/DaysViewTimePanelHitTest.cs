/*
 * Decides which time panel lies under the pointer: the months view when a visual hit test on it at
 * the pointer position finds something, otherwise the days view. The pointer position is taken
 * relative to MonthsView, which must be assigned before GetPanel is called.
 */
using OfficeSuite.Organizer.Common;

using System;
using System.Windows;
using System.Windows.Media;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class DaysViewTimePanelHitTest : ITimePanelHitTest
    {
        private readonly DaysViewPanel daysView;

        public DaysViewTimePanelHitTest(DaysViewPanel daysView)
        {
            this.daysView = daysView;
        }

        public MonthsViewPanel MonthsView { get; set; }

        public TimePanel GetPanel(Func<IInputElement, Point> getPosition)
        {
            var point = getPosition(MonthsView);
            var hitTestResult = VisualTreeHelper.HitTest(MonthsView, point);

            return hitTestResult != null ? MonthsView : daysView;
        }
    }
}
