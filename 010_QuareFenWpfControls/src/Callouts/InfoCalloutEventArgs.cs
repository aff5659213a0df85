/*
 * Carries the PopupId of the callout that raised the event.
 */
using System;

namespace QuareFen.Wpf.Controls.Callouts;

public class InfoCalloutEventArgs : EventArgs
{
    public string FeatureId
    {
        get;
        set;
    }
}
