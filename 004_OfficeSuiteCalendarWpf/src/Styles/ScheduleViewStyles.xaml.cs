/*
 * Handles schedule view style events. Mouse downs on the navigation header are marked handled so
 * they go no further, and dragging arrays of CalendarViewModelData onto the schedule view is
 * refused.
 */
namespace OfficeSuite.Calendar.Wpf.Styles
{
    using System.Windows;
    using OfficeSuite.Calendar.Wpf.Controls.TreeView;

    /// <summary>
    /// Interaction logic for ScheduleViewStyles.xaml.
    /// </summary>
    public partial class ScheduleViewStyles
    {
        private void NavigationHeader_OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        
        private void ScheduleView_OnPreviewDragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(CalendarViewModelData[])))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }
    }
}
