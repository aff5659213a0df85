/*
 * Closes a linked DropDownButton when the RadMenuItem this behavior is attached to is clicked, or
 * when it gets Enter, Space or Escape. The button comes from the DropDownButton dependency
 * property. If the behavior is attached to anything other than a RadMenuItem, no handlers are
 * wired and it does nothing.
 */
namespace OfficeSuite.Organizer.Wpf.Behaviors
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using OfficeSuite.Controls.Wpf.DropDownButton;
    using Telerik.Windows;
    using Telerik.Windows.Controls;

    public class CloseDropDownButtonOnCommand : Behavior<UIElement>
    {
        public static readonly DependencyProperty DropDownButtonProperty =
    DependencyProperty.Register("DropDownButton", typeof(DropDownButton), typeof(CloseDropDownButtonOnCommand));

        public DropDownButton DropDownButton
        {
            get => (DropDownButton)GetValue(DropDownButtonProperty);
            set => SetValue(DropDownButtonProperty, value);
        }

        protected override void OnAttached()
        {
            if (AssociatedObject is RadMenuItem radMenuItem)
            {
                radMenuItem.Click += MenuItem_Click;
                radMenuItem.KeyDown += MenuItem_KeyDown;
            }
        }

        private void MenuItem_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Space || e.Key == Key.Escape)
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
            // With no button set, the click or key press passes through without closing anything.
            if (DropDownButton != null)
            {
                DropDownButton.IsOpen = false;
                DropDownButton.Close();
            }
        }
    }
}
