/*
 * Keeps keyboard focus and scroll position of the search results list in step with its data, and
 * turns header clicks and context menu openings into view model requests. The constructor
 * subscribes to the list's collection changes, its layout updates and this view's visibility. On a
 * Reset, the first one ever focuses the selected item; then, if the collection view has a current
 * item, a one-shot ScrollChanged handler scrolls the virtualizing panel so that item ends the
 * viewport and sets mustUpdateFocus. The next LayoutUpdated focuses the selected item, forcing
 * keyboard focus only if ForceFocus is set, and clears both flags.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Behaviors;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Models;
using Prism.Commands;

namespace OfficeSuite.Calendar.Wpf.Views.MainLayout
{
    public partial class SearchResultGridView
    {
        private readonly ILogger logger;

        /// <summary>
        /// A one-shot request, false by default: the layout handler reads it for the deferred focus
        /// and then resets it.
        /// </summary>
        public static readonly DependencyProperty ForceFocusProperty = DependencyProperty.Register(nameof(ForceFocus), typeof(bool), typeof(SearchResultGridView), new PropertyMetadata(defaultValue: false));

        /// <summary>
        /// Set once the scroll handler has moved the panel, and consumed by the next LayoutUpdated,
        /// so focus is applied after the panel is laid out at its new offset.
        /// </summary>
        private bool mustUpdateFocus = false;

        /// <summary>
        /// Makes only the first Reset seen by this view force focus onto the selected item.
        /// </summary>
        private bool selectionInitialized;

        public SearchResultGridView(ILogger logger)
        {
            InitializeComponent();
            calendarListView.ItemSourceChanged += CalendarListView_ItemSourceChanged;
            ((INotifyCollectionChanged)calendarListView.Items).CollectionChanged += CalendarListView_CollectionChanged;
            calendarListView.LayoutUpdated += CalendarListView_LayoutUpdated;
            IsVisibleChanged += SearchResultGridView_IsVisibleChanged;
            this.logger = logger;
        }

        private void SearchResultGridView_IsVisibleChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Queued on the dispatcher rather than run inline, so focusing happens after the
                // visibility change has been handled; becoming hidden does nothing.
                Dispatcher.InvokeAsync(() =>
                {
                    calendarListView.FocusSelectedItem(forceKeyboardFocus: true).Forget(logger);
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Resolves the logger from the service locator so the view can also be created without
        /// arguments.
        /// </summary>
        public SearchResultGridView()
            : this(
                  CommonServiceLocator.ServiceLocator.Current.GetInstance<ILogger>())
        { }

        public bool ForceFocus
        {
            get { return (bool)GetValue(ForceFocusProperty); }
            set { SetValue(ForceFocusProperty, value); }
        }

        private void CalendarListView_LayoutUpdated(object? sender, EventArgs e)
        {
            if (mustUpdateFocus)
            {
                // Focus runs before ForceFocus is reset, so it still sees the requested value.
                FocusSelectedItem(ForceFocus);
                mustUpdateFocus = false;
                ForceFocus = false;
            }
        }

        private void CalendarListView_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                if (!selectionInitialized)
                {
                    FocusSelectedItem(true);
                    selectionInitialized = true;
                }

                // Reads ItemsControl's non-public _itemsHost field by reflection to reach the
                // panel hosting the items; the cast requires that panel to be a
                // VirtualizingStackPanel.
                VirtualizingStackPanel stackPanel = (VirtualizingStackPanel)typeof(ItemsControl).InvokeMember(
                            "_itemsHost", // The internal field
                            BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField,
                            null,
                            calendarListView,
                            null)!;

                var dataSource = calendarListView.Items.SourceCollection as System.ComponentModel.ICollectionView;

                // CurrentPosition is -1 when the view has no current item, and then nothing is
                // scrolled and no deferred focus is scheduled.
                if (dataSource != null
                    && dataSource.CurrentPosition >= 0)
                {
                    var scrollViewer = stackPanel?.ScrollOwner;

                    // If the panel has no ScrollViewer owner, nothing is scrolled and
                    // mustUpdateFocus stays unset.
                    if (scrollViewer is null)
                    {
                        return;
                    }

                    ScrollChangedEventHandler? scrollChangedHandler = null;
                    // Runs on the first scroll change after the Reset and unsubscribes itself
                    // first, so each Reset scrolls at most once.
                    scrollChangedHandler = (s, ev) =>
                    {
                        // Remove immediately so it never fires again
                        scrollViewer.ScrollChanged -= scrollChangedHandler;

                        // Fetches the items host again when the scroll event fires rather than
                        // reusing the panel captured before subscribing.
                        VirtualizingStackPanel stackPanel = (VirtualizingStackPanel)typeof(ItemsControl).InvokeMember(
                            "_itemsHost", // The internal field
                            BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField,
                            null,
                            calendarListView,
                            null)!;

                        // Places the current item at the bottom of the viewport, treating
                        // positions and viewport height in the same units: CurrentPosition 25 with
                        // ViewportHeight 10 gives offset 16, showing 16 to 25; CurrentPosition 3
                        // gives -6, clamped to 0.
                        stackPanel.SetVerticalOffset(Math.Max(dataSource.CurrentPosition - (stackPanel.ViewportHeight - 1), 0));

                        mustUpdateFocus = true;
                    };

                    // Subscribe temporarily
                    scrollViewer.ScrollChanged += scrollChangedHandler;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // After items are moved, the selected item is focused again with keyboard focus
                // forced.
                FocusSelectedItem(true);
            }
        }

        /// <summary>
        /// Public entry point that other views use to put focus back on the list's selected item.
        /// </summary>
        public void FocusSelectedItem(bool forceKeyboardFocus = true)
        {
            calendarListView.FocusSelectedItem(forceKeyboardFocus).Forget(logger);
        }

        private void CalendarListView_ItemSourceChanged(object? sender, EventArgs e)
        {
        }

        private void CalendarGridViewHeader_Click(object sender, RoutedEventArgs e)
        {
            // Clicks not raised by a column header give null and are ignored, as is the padding
            // header beyond the last column.
            GridViewColumnHeader? header = e.OriginalSource as GridViewColumnHeader;

            var viewModel = (CalendarSearchLayoutViewModel)DataContext;

            if (header is not null && viewModel is not null && header.Role != GridViewColumnHeaderRole.Padding)
            {
                // The sort type and default direction are read from SortOptions values on the
                // clicked column, and each request is sent with CanReverse set to true.
                SortType sortType =  SortOptions.GetSortType(header.Column);
                var sortDirection = SortOptions.GetSortDirection(header.Column);

                viewModel.SortByCommand.Execute(new SortParams() { SortType = sortType, CanReverse = true, DefaultDirection = sortDirection });
            }
        }

        private void ScheduleViewContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var relativeItem = e.OriginalSource as UIElement;

            // Walks up from the clicked element to its ListViewItem; the menu is suppressed
            // outside any row and on rows whose VirtualItem has Level 0.
            ListViewItem? clickedItem = relativeItem?.FindParent<ListViewItem>(false);
            if (clickedItem is null || clickedItem.DataContext is VirtualItem virtualItem && virtualItem.Level == 0)
            {
                e.Handled = true;
            }

            // Runs even when the menu is suppressed, so command states are refreshed on every
            // opening attempt.
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Raises CanExecuteChanged on each command bound to this view through
        /// CompositeCommandBindings; commands that are not DelegateCommand are skipped.
        /// </summary>
        private void RaiseCanExecuteChanged()
        {
            foreach (var binding in CompositeCommandBindings.GetCommandBindings(this))
            {
                (binding.Command as DelegateCommand)?.RaiseCanExecuteChanged();
            }
        }
    }
}
