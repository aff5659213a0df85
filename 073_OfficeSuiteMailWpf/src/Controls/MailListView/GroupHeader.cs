/*
 * Group header row in the mail list with an IsExpanded flag. Double-clicking the header body flips
 * IsExpanded. Pressing or double-clicking the template's toggle button is handled separately. Both
 * paths first make the enclosing ListBoxItem the single selection when the header lies inside a
 * MailListView.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace OfficeSuite.Mail.Wpf.Controls.MailListView
{
    class GroupHeader : System.Windows.Controls.Control
    {
        /// <summary>
        /// IsExpanded defaults to true. It binds two-way by default, so a binding writes changes
        /// back without declaring Mode.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsExpandedProperty =
            System.Windows.DependencyProperty.Register("IsExpanded", typeof(bool), typeof(GroupHeader),
                new System.Windows.FrameworkPropertyMetadata(true, System.Windows.FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public GroupHeader()
        {
            // The header is subscribed at construction. Toggle handlers are attached in
            // OnApplyTemplate because the toggle exists only after the template is applied.
            MouseDoubleClick += GroupHeader_MouseDoubleClick;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no ToggleButton named PART_ToggleButton, only the header's own
            // double-click behavior remains.
            if (GetTemplateChild("PART_ToggleButton") is ToggleButton toggleButton)
            {
                // Swallows double-clicks on the toggle; the header still gets its own double-click,
                // which skips clicks inside the toggle so IsExpanded is not flipped a second time.
                toggleButton.MouseDoubleClick += (s, e) => { e.Handled = true; };
                toggleButton.MouseLeftButtonDown += ToggleButton_MouseLeftButtonDown;
            }
        }

        private void ToggleButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The group row is selected before the event is marked handled.
            RemoveParentListViewSelectionIfNeeded(sender);
            // Marking the press handled stops ancestors' ordinary handlers from also processing
            // it.
            e.Handled = true;
        }

        private void GroupHeader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The toggle is looked up again on each double-click, so a template change is picked
            // up.
            if (GetTemplateChild("PART_ToggleButton") is ToggleButton toggleButton && e.OriginalSource is System.Windows.Media.Visual source && toggleButton.IsAncestorOf(source))
            {
                return;
            }
            RemoveParentListViewSelectionIfNeeded(sender);
            e.Handled = true;
            // Because of the two-way default, the flipped value reaches any bound source.
            this.IsExpanded = !this.IsExpanded;
        }

        private void RemoveParentListViewSelectionIfNeeded(object sender)
        {
            // The selection changes only when the nearest ListView ancestor is a MailListView;
            // otherwise nothing happens.
            var parentListView = sender is System.Windows.FrameworkElement control ? control.FindParent<System.Windows.Controls.ListView>() : null;

            if (parentListView is MailListView listView)
            {
                // This also needs an enclosing ListBoxItem; without one the selection is left
                // alone.
                var parentMailListItem = sender is System.Windows.FrameworkElement element ? element.FindParent<ListBoxItem>() : null;
                if (parentMailListItem is ListBoxItem listBoxItem)
                {
                    // Resets the selection in order to select the group item.
                    listView.MakeSingleSelection(listBoxItem);
                }
            }
        }
    }
}
