/*
 * Print preview control whose wheel handler scrolls its ScrollViewer by hand. It then calls Next
 * when a downward scroll ends at the bottom, or Previous when an upward scroll ends at the top.
 * With no visible scrollbar, either direction calls them at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Views.FileMenu
{
    /// <summary>
    /// Interaction logic for PrintPreview.xaml
    /// </summary>
    public partial class PrintPreview : UserControl
    {
        public PrintPreview()
        {
            InitializeComponent();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scv = sender as ScrollViewer;

            if (scv != null)
            {
                // Wheel-down gives a negative Delta, so a Delta of -120 moves the offset 120 units
                // further down.
                scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);

                if (e.Delta < 0)
                {
                    if ((scv.ComputedVerticalScrollBarVisibility == Visibility.Visible && scv.ScrollableHeight == scv.VerticalOffset)
                        || scv.ComputedVerticalScrollBarVisibility != Visibility.Visible)
                    {
                        Next();
                    }
                }

                if (e.Delta > 0)
                {
                    if ((scv.ComputedVerticalScrollBarVisibility == Visibility.Visible && scv.VerticalOffset == 0)
                        || scv.ComputedVerticalScrollBarVisibility != Visibility.Visible)
                    {
                        Previous();
                    }
                }

            }

            // Marking the preview event handled stops the bubbling wheel event, so the
            // ScrollViewer does not scroll a second time.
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
