/*
 * Makes ActionItemViewModel entries in a ListBox act like buttons instead of selectable rows.
 * Space or Enter on an item runs its ActionCommand, and so does a mouse press on anything whose
 * data context is such a view model. The selection handler then moves the selection back to the
 * last other row, which it keeps in _lastSelectedIndex.
 */
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActionItemViewModel = MiraLor.Controls.FileMenuWindow.Settings.ViewModels.ActionItemViewModel;
using CollectionView = System.Windows.Data.CollectionView;
using FrameworkElement = System.Windows.FrameworkElement;
using ICommand = System.Windows.Input.ICommand;
using IInputElement = System.Windows.IInputElement;
using Key = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using KeyEventHandler = System.Windows.Input.KeyEventHandler;
using ListBox = System.Windows.Controls.ListBox;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using MouseButtonEventHandler = System.Windows.Input.MouseButtonEventHandler;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using Selector = System.Windows.Controls.Primitives.Selector;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace MiraLor
{
    public class KeyboardNavigationForSettingItemsListBoxBehavior : Behavior<ListBox>
    {
        private int _lastSelectedIndex;

        protected override void OnAttached()
        {
            base.OnAttached();

            // The value -1 means no row has been recorded yet, so selecting an action item falls
            // back to row 0.
            _lastSelectedIndex = -1;

            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
            AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
            AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // For key events OriginalSource is the focused element, so keys are handled only while
            // an item container itself has focus.
            if (e.OriginalSource is ListBoxItem listBoxItem)
            {
                if (e.Key == Key.Space || e.Key == Key.Enter)
                {
                    if (listBoxItem.DataContext is ActionItemViewModel viewModel)
                    {
                        viewModel.ActionCommand?.Execute(null);
                    }

                    // These keys are marked handled even when the item is not an action item, so
                    // the ListBox's own KeyDown handling never sees them.
                    e.Handled = true;
                }
            }
        }

        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The press is left unhandled, so it still selects the row, and the SelectionChanged
            // handler then reverts that selection. DataContext is inherited, so a press on any
            // element inside an action item's template finds the view model.
            if (e.OriginalSource is FrameworkElement sedner)
            {
                if (sedner.DataContext is ActionItemViewModel viewModel)
                {
                    viewModel.ActionCommand?.Execute(null);
                }
            }
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox listBox)
            {
                if (listBox.SelectedItem is ActionItemViewModel item)
                {
                    // Example: row 2 is recorded and the user picks an action item at row 5, so
                    // SelectedIndex is set to 2. That raises SelectionChanged again, and row 2 is
                    // recorded again. If the fallback row 0 is itself an action item, the second
                    // pass finds SelectedIndex already at 0 and stops.
                    int indexToSelect = _lastSelectedIndex >= 0 && _lastSelectedIndex < listBox.Items.Count
                        ? _lastSelectedIndex
                        : 0;

                    if (listBox.SelectedIndex != indexToSelect)
                    {
                        listBox.SelectedIndex = indexToSelect;
                    }
                }
                else
                {
                    // A cleared selection records -1 here, so the next action item that is
                    // selected falls back to row 0.
                    _lastSelectedIndex = listBox.SelectedIndex;
                }
            }
        }
    }
}
