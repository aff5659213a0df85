/*
 * Keeps a list box's selection on items that implement ISelectable and sends user choices to a
 * bound Command. SelectionChanged runs the command for ISelectable items and snaps the selection
 * back when any other item is selected, using isResetting so that the snap-back does not run the
 * command. Enter or Space on a non-ISelectable item, or a mouse press on an IOpenDialogBox item,
 * runs the command instead. The handlers share lastSelectedIndex, which holds the index of the
 * last accepted selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;

namespace MiraLor
{
    public class OptionItemsListBoxSelectionBehavior : Behavior<ListBox>
    {
        #region Properties

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Index of the last accepted ISelectable selection, or -1 when nothing has been accepted
        /// yet; it is the snap-back target.
        /// </summary>
        private int lastSelectedIndex;
        /// <summary>
        /// True while the behavior itself is changing SelectedIndex, so the SelectionChanged raised
        /// by that change does not run the command again.
        /// </summary>
        private bool isResetting;

        #endregion


        #region Life Cycle

        protected override void OnAttached()
        {
            base.OnAttached();
            lastSelectedIndex = -1;
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
            AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
            AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;
        }
        #endregion

        #region Methods

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Non-ISelectable items never stay selected, so keyboard activation is how they run
            // the command; marking the key handled stops the list box from also acting on Enter or
            // Space.
            if (e.OriginalSource is ListBoxItem listBoxItem)
                if (e.Key == Key.Enter || e.Key == Key.Space)
                    if (listBoxItem.DataContext is not ISelectable)
                    {
                        if (Command != null && Command.CanExecute(CommandParameter))
                        {
                            Command?.Execute(listBoxItem.DataContext);
                        }
                        e.Handled = true;
                    }
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox listBox)
            {
                // A cleared selection forgets the previous index, so the next rejected item snaps
                // back to index 0.
                if (listBox.SelectedIndex == -1)
                {
                    isResetting = false;
                    lastSelectedIndex = listBox.SelectedIndex;
                    return;
                }

                if (listBox.SelectedItem is ISelectable)
                {
                    if (!isResetting)
                    {
                        Command?.Execute(listBox.SelectedItem);
                    }

                    isResetting = false;
                    lastSelectedIndex = listBox.SelectedIndex;
                }
                else
                {
                    // Example: lastSelectedIndex is 2 and the user selects non-ISelectable item 4,
                    // so selectItemTo is 2. isResetting is set, and setting SelectedIndex raises
                    // this handler again; item 2 is ISelectable, so the command is skipped and the
                    // flag cleared. An out-of-range stored index falls back to 0, and when that
                    // equals the current index nothing changes.
                    int selectItemTo = lastSelectedIndex >= 0 && lastSelectedIndex < listBox.Items.Count ? lastSelectedIndex : 0;
                    if (listBox.SelectedIndex != selectItemTo)
                    {
                        isResetting = true;
                        listBox.SelectedIndex = selectItemTo;
                    }
                }
            }
        }

        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The event stays unhandled, so the list box still processes the press after the
            // command runs.
            if (e.OriginalSource is FrameworkElement element && element.DataContext is IOpenDialogBox)
            {
                Command?.Execute(element.DataContext);
            }
        }

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
                nameof(Command),
                typeof(ICommand),
                typeof(OptionItemsListBoxSelectionBehavior)
            );

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(
                nameof(CommandParameter),
                typeof(object),
                typeof(OptionItemsListBoxSelectionBehavior));

        #endregion
    }
}
