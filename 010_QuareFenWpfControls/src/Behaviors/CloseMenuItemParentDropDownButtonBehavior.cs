/*
 * Closes the enclosing Fluent DropDownButton and runs the item's command when a MenuItem is
 * released with the left mouse button or receives Enter. Both tunneling handlers take the same
 * path: find the DropDownButton ancestor, mark the event handled, close the drop-down, then
 * execute the command if it can run. When there is no such ancestor, the event is left alone and
 * the item behaves as usual.
 */
using Fluent;
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MenuItem = System.Windows.Controls.MenuItem;

namespace QuareFen.Wpf.Controls.Behaviors
{
    /// <summary>
    /// Closes the parent Fluent DropDownButton when a (sub) MenuItem is clicked.
    /// </summary>
    public class CloseMenuItemParentDropDownButtonBehavior : Behavior<MenuItem>
    {
        /// <inheritdoc />
        protected override void OnAttached()
        {
            var source = AssociatedObject;

            if (source is not null)
            {
                source.PreviewMouseLeftButtonUp += MenuItem_PreviewMouseLeftButtonUp;
                source.PreviewKeyDown += MenuItem_PreviewKeyDown;
            }

            base.OnAttached();
        }

        /// <inheritdoc />
        protected override void OnDetaching()
        {
            var source = AssociatedObject;

            if (source is not null)
            {
                source.PreviewMouseLeftButtonUp -= MenuItem_PreviewMouseLeftButtonUp;
                source.PreviewKeyDown -= MenuItem_PreviewKeyDown;
            }

            base.OnDetaching();
        }

        private void MenuItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is MenuItem source)
            {
                var dropDownButton = source.FindParent<DropDownButton>();

                if (dropDownButton is not null)
                {
                    // Marking the preview event handled also marks its bubbling pair, so handlers
                    // not registered for handled events never see this release.
                    e.Handled = true;
                    dropDownButton.IsDropDownOpen = false;

                    ExecuteCommand(source);
                }
            }
        }

        private void MenuItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is MenuItem source)
            {
                // Only Enter closes the drop-down; every other key passes through untouched.
                if (e.Key != Key.Enter)
                {
                    return;
                }

                var dropDownButton = source.FindParent<DropDownButton>();

                if (dropDownButton is not null)
                {
                    e.Handled = true;
                    dropDownButton.IsDropDownOpen = false;

                    ExecuteCommand(source);
                }
            }
        }

        private void ExecuteCommand(MenuItem menuItem)
        {
            var command = menuItem.Command;

            // A null command, or one whose CanExecute returns false for the item's
            // CommandParameter, is skipped, but the drop-down has already been closed.
            if (command is not null && command.CanExecute(menuItem.CommandParameter))
            {
                command.Execute(menuItem.CommandParameter);
            }
        }
    }
}
