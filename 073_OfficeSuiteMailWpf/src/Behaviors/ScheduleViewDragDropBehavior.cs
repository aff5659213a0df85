/*
 * Turns off dragging, resizing and dropping in a Telerik schedule view by returning false from
 * each of the three checks the base behavior makes before starting them.
 */
using Telerik.Windows.Controls;

namespace OfficeSuite.Mail.Wpf.Behaviors
{
    public class ScheduleViewDragDropBehavior : Telerik.Windows.Controls.ScheduleViewDragDropBehavior
    {
        public override bool CanStartDrag(DragDropState state)
        {
            return false;
        }

        public override bool CanStartResize(DragDropState state)
        {
            return false;
        }

        public override bool CanDrop(DragDropState state)
        {
            return false;
        }
    }
}
