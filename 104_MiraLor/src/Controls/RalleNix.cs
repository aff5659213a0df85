using System;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Control created only for having an event in code behind that notifies when IsPressed property has changed. 
    /// </summary>
    public class RalleNix : Button
    {
        /// <summary>
        /// Delegate event for IsPressed changed. 
        /// </summary>
        public event EventHandler IsPressedChanged;

        /// <summary>
        /// Overridden OnIsPressedChanged method to use the new event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnIsPressedChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The event carries no old or new value. Handlers read IsPressed from the sender,
            // which already holds the new state.
            base.OnIsPressedChanged(e);
            IsPressedChanged?.Invoke(this, new EventArgs());
        }
    }
}
