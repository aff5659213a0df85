/*
 * Closes an enclosing Telerik drop-down when a button inside it is clicked, by hooking the
 * button's Click event while the behavior is attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;

namespace MiraLor.Behaviors
{
    public class CloseRadDropDownButtonBehavior : Behavior<Button>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Click += AssociatedObjectClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribing on detach stops the button from keeping this behavior alive and
            // reacting after removal.
            AssociatedObject.Click -= AssociatedObjectClick;
        }

        private void AssociatedObjectClick(object sender, RoutedEventArgs e)
        {
            // FindParent may return null, for example when the button sits outside any drop-down,
            // so the close is skipped then.
            RadDropDownButton radDropDownButton = AssociatedObject.FindParent<RadDropDownButton>();
            if (radDropDownButton != null)
            {
                radDropDownButton.IsOpen = false;
            }
        }
    }
}
