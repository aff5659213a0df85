/*
 * Swaps the application-wide override cursor while the pointer is over the attached element and
 * restores the previous one when the pointer leaves. Entering saves the current override in a
 * field, leaving restores it, and detaching unsubscribes both handlers.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Wpf.Behaviors
{
    public class MouseCursorBehavior : Behavior<FrameworkElement>
    {
        public Cursor MouseCursor { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.MouseEnter += AssociatedObject_MouseEnter;
            AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
        }

        /// <summary>
        /// The override in effect before the pointer entered; it may be null, meaning no override
        /// was set.
        /// </summary>
        private Cursor oldCursor;

        private void AssociatedObject_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            oldCursor = Mouse.OverrideCursor;
            // With no MouseCursor set, the text I-beam is shown.
            Mouse.OverrideCursor = MouseCursor ?? Cursors.IBeam;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.MouseEnter -= AssociatedObject_MouseEnter;
            AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;
        }

        private void AssociatedObject_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = oldCursor;
        }
    }
}
