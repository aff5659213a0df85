/*
 * Event data that carries a settable reference to a callout's view model.
 */
using System;

namespace QuareFen.Wpf.Controls.Callouts
{
    public class CalloutPopupEventArgs : EventArgs
    {
        public CalloutViewModel CalloutViewModel { get; set; }
    }
}
