/*
 * Makes option items whose view model reports IsSelectable as false act like buttons, and keeps
 * selection on selectable items. Space, Return or a mouse press on such an item sends its
 * DataContext to Command, and it does not stay selected. A selection change to a selectable item
 * also runs Command. A selection landing anywhere else is reverted to the last selectable index.
 * The isResetting flag stops that programmatic revert from running Command a second time.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using System.Windows.Interactivity;

namespace MiraLor
{
    public class KeyboardNavigationForOptionItemsListBoxBehavior : Behavior<ListBox>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(KeyboardNavigationForOptionItemsListBoxBehavior));

        /// <summary>
        /// Index of the last selectable item that was selected. It is set to -1 on attach, meaning
        /// none yet.
        /// </summary>
        private int _lastSelectedIndex;
        /// <summary>
        /// Set just before the behavior changes SelectedIndex itself. It is cleared by the next
        /// SelectionChanged that lands on a selectable item.
        /// </summary>
        private bool isResetting;

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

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
            ListBoxItem listBoxItem = e.OriginalSource as ListBoxItem;

            if (listBoxItem == null)
            {
                return;
            }

            if (e.Key != Key.Space && e.Key != Key.Return)
            {
                return;
            }

            // A missing or non-OptionViewModelBase DataContext gives null, not false, so those
            // items keep normal key handling.
            if ((listBoxItem.DataContext as OptionViewModelBase)?.IsSelectable == false)
            {
                Command?.Execute(listBoxItem.DataContext);
                // Marking the key handled keeps the ListBox from treating Space or Return on this
                // item as a selection.
                e.Handled = true;
            }
        }

        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is FrameworkElement frameworkElement))
            {
                return;
            }

            // The command runs without marking the event handled. The resulting selection of this
            // item is then undone in AssociatedObject_SelectionChanged.
            if ((frameworkElement.DataContext as OptionViewModelBase)?.IsSelectable == false)
            {
                Command?.Execute(frameworkElement.DataContext);
            }
        }


        /// <summary>
        /// SelectedItem is null or not selectable after a clear or a click on a non-selectable
        /// item. In that case the old index is restored.
        /// </summary>
        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ListBox listBox))
            {
                return;
            }

            OptionViewModelBase selectedOptionViewModel = listBox.SelectedItem as OptionViewModelBase;
            if (selectedOptionViewModel?.IsSelectable == true)
            {
                if (!isResetting)
                {
                    Command?.Execute(listBox.SelectedItem);
                }
                isResetting = false;
                _lastSelectedIndex = listBox.SelectedIndex;
            }
            else
            {
                // Examples with 5 items: a last index of 3 restores 3, a last index of -1 (none
                // yet) restores 0, and a last index of 7 (items removed) restores 0.
                int validatedLastSelectedIndex = _lastSelectedIndex >= 0 && _lastSelectedIndex < listBox.Items.Count ? _lastSelectedIndex : 0;
                if (listBox.SelectedIndex != validatedLastSelectedIndex)
                {
                    isResetting = true;
                    listBox.SelectedIndex = validatedLastSelectedIndex;
                }
            }
        }
    }
}
