/*
 * ListBox for recent files that reports, through the bindable VerticalScrollBarVisible property,
 * whether the ScrollViewer in its template currently shows a vertical scroll bar. MoreOptions is
 * an extra untyped value that nothing here reads.
 */
using MiraLor;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor
{
    public class RecentListBox : ListBox
    {
        /// <summary>
        /// Set in OnApplyTemplate; it stays null without a ScrollViewer part named ScrollViewer,
        /// and the flag then never updates.
        /// </summary>
        private ScrollViewer scrollViewer;

        // MoreOptions Property
        public static readonly DependencyProperty MoreOptionsProperty =
            DependencyProperty.Register("MoreOptions", typeof(object), typeof(RecentListBox));

        // MoreOptions accessor
        public object MoreOptions
        {
            get { return GetValue(MoreOptionsProperty); }
            set { SetValue(MoreOptionsProperty, value); }
        }

        // VerticalScrollBarVisible Property
        public static readonly DependencyProperty VerticalScrollBarVisibleProperty =
            DependencyProperty.Register("VerticalScrollBarVisible", typeof(bool), typeof(RecentListBox));

        // VerticalScrollBarVisible property accessor
        public bool VerticalScrollBarVisible
        {
            // Default false; it changes only when a ScrollChanged event arrives.
            get { return (bool)GetValue(VerticalScrollBarVisibleProperty); }
            set { SetValue(VerticalScrollBarVisibleProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            scrollViewer = GetTemplateChild("ScrollViewer") as ScrollViewer;
            if (scrollViewer != null)
            {
                // Ensure we don't attach multiple handlers
                scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
                scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            }
        }

        /// <summary>
        /// ScrollChanged also fires when extent or viewport size changes, so the flag follows
        /// content growth and resizing, not just scrolling.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Hidden and Collapsed both give false; only Visible gives true.
            VerticalScrollBarVisible = scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible;
        }
    }
}
