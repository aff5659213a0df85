/*
 * Row container that lets the keyboard expand and collapse a group header. Right expands a
 * collapsed GroupHeader found by the GetVisualChild extension, and Left collapses an expanded one.
 * The key is marked handled only when the state actually changes, so other Left/Right presses pass
 * on to the list and the row's content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Wpf.Controls
{
    public class OrganizerListViewItem : ListViewItem
    {
        public OrganizerListViewItem()
        {
            this.PreviewKeyDown += OrganizerListViewItem_PreviewKeyDown;
        }

        private void OrganizerListViewItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                if (sender is System.Windows.Media.Visual visual &&
                    visual.GetVisualChild<GroupHeader>() is GroupHeader groupHeader)
                {
                    if (e.Key == Key.Right && !groupHeader.IsExpanded)
                    {
                        groupHeader.IsExpanded = true;
                        e.Handled = true;
                    }
                    else if (e.Key == Key.Left && groupHeader.IsExpanded)
                    {
                        groupHeader.IsExpanded = false;
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
