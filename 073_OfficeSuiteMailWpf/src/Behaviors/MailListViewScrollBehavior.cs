/*
 * Turns ListBox wheel input into single-line scrolls. A delta of at least 120, one standard wheel
 * notch, scrolls one line. Smaller deltas are accumulated, each capped at 30, until the total
 * reaches 120. Every wheel event is marked handled, so the ListBox's own wheel scrolling does not
 * run.
 */
using OfficeSuite.Framework;
using QuareFen;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace OfficeSuite.Mail.Wpf.Behaviors
{
    public class MailListViewScrollBehavior : Behavior<ListBox>
    {
        private const int lineDelta = 120;
        private double deltaAccumulator;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += ListBox_PreviewMouseWheel;
            AssociatedObject.MouseMove += AssociatedObject_MouseMove;
        }

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            // Moving the mouse discards any partial accumulation.
            deltaAccumulator = 0;
        }

        private bool TryScroll(double delta, IInputElement inputElement)
        {
            bool handled = true;
            if (DoubleUtil.GreaterThan(delta, 0) && DoubleUtil.GreaterThanOrClose(delta, lineDelta))
            {
                // A positive delta (wheel away from the user) scrolls up; even a delta of 240
                // scrolls only one line.
                ScrollBar.LineUpCommand.Execute(null, inputElement);
            }
            else if (DoubleUtil.LessThan(delta, 0) && DoubleUtil.LessThanOrClose(delta, -lineDelta))
            {
                ScrollBar.LineDownCommand.Execute(null, inputElement);
            }
            else
            {
                handled = false;
            }
            return handled;
        }

        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var inputElement = e.OriginalSource as IInputElement;
            if (!TryScroll(e.Delta, inputElement))
            {
                // A change of direction clears the accumulator and drops this event's delta.
                // Example: four events of 40 add 30 each; the fourth reaches 120, scrolls up one
                // line and resets.
                if (Math.Sign(e.Delta) != Math.Sign(deltaAccumulator) && !DoubleUtil.AreClose(deltaAccumulator, 0))
                {
                    deltaAccumulator = 0;
                }
                else
                {
                    deltaAccumulator += Math.Sign(e.Delta) * Math.Min(30, Math.Abs(e.Delta));
                }

                if (TryScroll(deltaAccumulator, inputElement))
                {
                    deltaAccumulator = 0;
                }
            }
            e.Handled = true;
        }
    }
}
