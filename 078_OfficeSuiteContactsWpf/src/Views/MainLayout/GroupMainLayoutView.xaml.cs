/*
 * Code-behind for the group details view: the constructor links the view model's confirmation
 * interactions to dialogs, and the handlers adjust mouse-wheel scrolling, clear the recipient
 * selection on focus loss, and replace Up/Down navigation in a ListView with their own index
 * stepping.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Contacts.Wpf.Views.MainLayout
{
    /// <summary>
    /// Interaction logic for GroupMainLayoutView.xaml
    /// </summary>
    public partial class GroupMainLayoutView : UserControl
    {
        #region Constructors

        public GroupMainLayoutView()
        {
            InitializeComponent();
            // A delete asks first; a message to a group with missing contacts asks what to do with them.
            InteractionTriggers.Follow<ViewModels.MainLayout.GroupDetailsViewModel>(this,
                (viewModel => viewModel.ConfirmationInteraction, new OfficeSuite.Organizer.Wpf.Actions.ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo }),
                (viewModel => viewModel.ConfirmMissingContactsInteraction, new OfficeSuite.Organizer.Wpf.Actions.MissingContactDialogAction()));
        }

        #endregion

        /// <summary>
        /// Scrolls by the raw wheel delta, so a delta of 120 moves the offset up by 120, and marks
        /// the event handled so no other handler scrolls as well.
        /// </summary>
        private void AboutScrollViewerOnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        /// <summary>
        /// Leaving the recipients box clears its selection.
        /// </summary>
        private void RecipientsListBoxOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((RecipientsListBox)sender).UnselectAll();
        }

        private void ListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ListView listView = sender as ListView;
            // Checks the keyboard state rather than e.Key; the event is handled here so the
            // ListView's own arrow handling doesn't also run.
            if (Keyboard.IsKeyDown(Key.Down))
            {
                // Down stops at the last item; the new item's container is focused only if one has
                // been generated.
                if (listView.SelectedIndex + 1 < listView.Items.Count)
                {
                    listView.SelectedIndex++;
                    (listView.ItemContainerGenerator.ContainerFromItem(listView.SelectedItem) as UIElement)?.Focus();
                }
                e.Handled = true;
            }
            else if (Keyboard.IsKeyDown(Key.Up))
            {
                // Up from the first item, or with no selection (-1), selects index 0 without
                // moving focus.
                if (listView.SelectedIndex - 1 < 0)
                {
                    listView.SelectedIndex = 0;
                }
                else
                {
                    listView.SelectedIndex--;
                    (listView.ItemContainerGenerator.ContainerFromItem(listView.SelectedItem) as UIElement)?.Focus();
                }
                e.Handled = true;
            }
        }
    }
}
