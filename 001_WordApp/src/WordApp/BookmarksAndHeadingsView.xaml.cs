/*
 * Shows a list of bookmarks and turns the user's actions on it into calls on commands that the
 * host supplies. A double-click or the GoTo routed command navigates, but only when exactly one
 * item is selected, and passes that item as a Bookmark. The Delete key or the Delete routed
 * command passes the whole SelectedItems collection of xBoomarksListBox. Each path checks the
 * command for null and asks CanExecute before running Execute. A context menu is taken from the
 * control's resources at construction and attached to the list box.
 */
namespace WordApp
{
    using quarefen.wordbe;
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Interaction logic for BookmarksAndHeadingsView.xaml
    /// </summary>
    public partial class BookmarksAndHeadingsView : UserControl
    {
        /// <summary>
        /// Binds two-way by default, so a binding that gives no Mode writes changes back to its
        /// source.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(BookmarksAndHeadingsView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Supplied by the host. While it is null, the CanExecute handler reports false and
        /// navigation does nothing.
        /// </summary>
        public static readonly DependencyProperty GoToCommandProperty =
            DependencyProperty.Register("GoToCommand", typeof(ICommand), typeof(BookmarksAndHeadingsView),
            new PropertyMetadata(null));

        /// <summary>
        /// Supplied by the host. It receives the selected items as one collection, not one call per
        /// item.
        /// </summary>
        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(BookmarksAndHeadingsView),
            new PropertyMetadata(null));

        public static readonly DependencyProperty NewBookmarkCommandProperty =
            DependencyProperty.Register("NewBookmarkCommand", typeof(ICommand), typeof(BookmarksAndHeadingsView),
            new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        public ICommand GoToCommand
        {
            get
            {
                return (ICommand)GetValue(GoToCommandProperty);
            }
            set
            {
                SetValue(GoToCommandProperty, value);
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return (ICommand)GetValue(DeleteCommandProperty);
            }
            set
            {
                SetValue(DeleteCommandProperty, value);
            }
        }

        public ICommand NewBookmarkCommand
        {
            get
            {
                return (ICommand)GetValue(NewBookmarkCommandProperty);
            }
            set
            {
                SetValue(NewBookmarkCommandProperty, value);
            }
        }

        public BookmarksAndHeadingsView()
        {
            InitializeComponent();

            // Runs after InitializeComponent, because both the resource lookup and
            // xBoomarksListBox come from the XAML.
            InitContextMenu(show: true);
        }

        /// <summary>
        /// Does not set Handled, so the list box still gets the double-click after navigation.
        /// </summary>
        private void RadListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            NavigateToSelectedBookmark();
        }

        private void RadListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Delete key is consumed. Marking it handled stops the list box from handling
            // it again, and every other key passes through untouched.
            if (e.Key == Key.Delete)
            {
                DeleteSelectedBookmark();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Passing false detaches any menu. Passing true attaches the menu only if the resource
        /// exists and is a RadContextMenu, and otherwise does nothing and raises no error.
        /// </summary>
        protected void InitContextMenu(bool show)
        {
            if (show)
            {
                RadContextMenu rcmMain = null;
                string objectKey = "xContextMenuBookmarks";

                // A missing key or a resource of another type both give null after the "as" cast.
                object resource = Resources[objectKey];
                rcmMain = resource as RadContextMenu;

                if (rcmMain != null)
                {
                    MiraLor.ContextPopupService.SetContextMenu(xBoomarksListBox, rcmMain);
                }
            }
            else
            {
                MiraLor.ContextPopupService.SetContextMenu(xBoomarksListBox, null);
            }
        }

        private void CommandBinding_Goto_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            NavigateToSelectedBookmark();
        }

        private void CommandBinding_GoTo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Requires exactly one selected item, so zero or several disable GoTo. An item that is
            // not a Bookmark reaches GoToCommand.CanExecute as null.
            e.CanExecute = (xBoomarksListBox.SelectedItems.Count == 1 && GoToCommand != null && GoToCommand.CanExecute(xBoomarksListBox.SelectedItems[0] as Bookmark));
        }

        private void CommandBinding_Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteSelectedBookmark();
        }

        private void CommandBinding_Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled for one or more selected items, but only when DeleteCommand accepts the
            // SelectedItems collection.
            e.CanExecute = (xBoomarksListBox.SelectedItems.Count > 0 && DeleteCommand != null && DeleteCommand.CanExecute(xBoomarksListBox.SelectedItems));
        }

        /// <summary>
        /// Repeats the routed CanExecute checks because the double-click path calls this method
        /// directly and bypasses the command system.
        /// </summary>
        private void NavigateToSelectedBookmark()
        {
            if (xBoomarksListBox.SelectedItems.Count == 1)
            {
                var bookmark = xBoomarksListBox.SelectedItems[0] as Bookmark;
                if (GoToCommand != null && GoToCommand.CanExecute(bookmark))
                {
                    GoToCommand.Execute(bookmark);
                }
            }
        }

        private void DeleteSelectedBookmark()
        {
            // Repeats the checks for the same reason: the Delete key path does not go through the
            // routed command.
            if (xBoomarksListBox.SelectedItems.Count > 0 && DeleteCommand != null && DeleteCommand.CanExecute(xBoomarksListBox.SelectedItems))
            {
                DeleteCommand.Execute(xBoomarksListBox.SelectedItems);
            }
        }
    }
}
