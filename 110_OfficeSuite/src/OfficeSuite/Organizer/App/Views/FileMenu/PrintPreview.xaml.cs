/*
 * Print preview control that handles the mouse wheel itself. It scrolls the viewer by the wheel
 * delta and calls Next or Previous once the content cannot scroll further that way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ScrollViewer = System.Windows.Controls.ScrollViewer;
using UserControl = System.Windows.Controls.UserControl;

namespace OfficeSuite.Organizer.App.Views.FileMenu
{
    public partial class PrintPreview : UserControl
    {
       
        public PrintPreview()
        {
            InitializeComponent();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollControl = sender as ScrollViewer;

            if (scrollControl != null)
            {
                // Delta is positive when wheeling up, so subtracting it moves up: from offset 300,
                // a 120 notch gives 180 and a -120 notch gives 420.
                scrollControl.ScrollToVerticalOffset(scrollControl.VerticalOffset - e.Delta);

                // A hidden scroll bar counts as being at both ends, so a page that fits completely
                // moves on every notch.
                if (e.Delta < 0)
                {
                    //scroll down
                    if (scrollControl.ComputedVerticalScrollBarVisibility != Visibility.Visible || scrollControl.ScrollableHeight == scrollControl.VerticalOffset)
                        Next();
                }
                else if (e.Delta > 0)
                {
                    //scroll up
                    if (scrollControl.ComputedVerticalScrollBarVisibility != Visibility.Visible || scrollControl.VerticalOffset == 0)
                        Previous();
                }
            }

            // Marking the preview event handled keeps the ScrollViewer from scrolling a second
            // time on the same wheel turn.
            e.Handled = true;
        }

        private void Next()
        {
        }

        private void Previous()
        {
        }
    }
}
