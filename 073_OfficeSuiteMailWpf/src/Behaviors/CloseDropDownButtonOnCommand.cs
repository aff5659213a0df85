/*
 * Closes a drop-down button when the menu item this behavior is attached to is clicked or
 * activated with Return or Space. OnAttached hooks the menu item's Click and KeyDown events, and
 * both handlers set the bound button's IsOpen to false.
 */
using OfficeSuite.Controls.Wpf.DropDownButton;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace OfficeSuite.Mail.Wpf.Behaviors
{
    public class CloseDropDownButtonOnCommand : Behavior<UIElement>
    {
        /// <summary>
        /// Registered as a dependency property so the target button can be set by a XAML binding
        /// rather than only in code.
        /// </summary>
        public static readonly DependencyProperty DropDownButtonProperty = DependencyProperty.Register(
            nameof(DropDownButton), typeof(DropDownButton),
            typeof(CloseDropDownButtonOnCommand));

        public DropDownButton DropDownButton
        {
            get => (DropDownButton)GetValue(DropDownButtonProperty);
            set => SetValue(DropDownButtonProperty, value);
        }

        protected override void OnAttached()
        {
            // Hosts that are not a MenuItem get no event handlers, so the behavior does nothing on
            // them.
            if (AssociatedObject is MenuItem)
            {
                var menuItem = AssociatedObject as MenuItem;

                menuItem.Click += MenuItem_Click;
                menuItem.KeyDown += MenuItem_KeyDown;
            }
        }

        private void MenuItem_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return and Space close the button; arrow keys and other keys leave it open for
            // navigation.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                CloseDropDownButton();
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            CloseDropDownButton();
        }

        private void CloseDropDownButton()
        {
            // With no button bound nothing happens, so an unbound menu item can still be clicked.
            if (DropDownButton != null)
            {
                DropDownButton.IsOpen = false;
            }
        }
    }
}
