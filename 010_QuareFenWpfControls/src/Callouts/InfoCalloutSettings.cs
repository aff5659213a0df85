/*
 * Extends the popup options with the id used for de-duplication and the stored Seen state, text
 * for the callout, a queue priority, a help link, and whether a hidden target's entry waits or is
 * dropped.
 */
using System.Windows;

namespace QuareFen.Wpf.Controls.Callouts;

public class InfoCalloutSettings : CalloutSettings
{
    public string Id
    {
        get;
        set;
    }

    public string Title
    {
        get;
        set;
    }

    public string Text
    {
        get;
        set;
    }

    public InfoCalloutPriority Priority
    {
        get;
        set;
    }

    public bool TrackPlacementTargetVisibility
    {
        get;
        set;
    }

    public string HelpUrl
    {
        get;
        set;
    }
}
