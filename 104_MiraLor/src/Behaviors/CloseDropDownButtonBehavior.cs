/*
 * Lets a menu item close a bound Fluent DropDownButton. While attached, the behavior listens to
 * the item's Click, and each click sets the button's IsDropDownOpen to false.
 */
using System.Windows;
using System.Windows.Controls;
using Fluent;
using Microsoft.Xaml.Behaviors;
using MenuItem = System.Windows.Controls.MenuItem;

namespace MiraLor.Behaviors
{
    public class CloseDropDownButtonBehavior : Behavior<MenuItem>
    {
        public static readonly DependencyProperty DropDownButtonProperty = DependencyProperty.Register("DropDownButton", typeof(DropDownButton), typeof(CloseDropDownButtonBehavior));

        public DropDownButton DropDownButton
        {
            get { return (DropDownButton)GetValue(DropDownButtonProperty); }
            set { SetValue(DropDownButtonProperty, value); }
        }

        protected override void OnAttached()
        {
            AssociatedObject.Click += MenuItem_Click;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Click -= MenuItem_Click;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            CloseDropDownButton();
        }

        private void CloseDropDownButton()
        {
            // With no DropDownButton bound, clicks are ignored instead of throwing.
            if (DropDownButton != null)
            {
                DropDownButton.IsDropDownOpen = false;
            }
        }
    }
}
