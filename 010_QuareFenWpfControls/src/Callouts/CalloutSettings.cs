/*
 * A plain bag of popup options that CalloutService.CreatePopup and InfoCalloutService.ShowPopup
 * copy one by one onto a new popup when it is created, so changing a settings object afterwards
 * does not affect a popup already built from it.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using QuareFen.Wpf.Controls.Popups;

namespace QuareFen.Wpf.Controls.Callouts;

public class CalloutSettings
{
    public PlacementMode DesiredPlacement
    {
        get;
        set;
    }

    public PopupOpenClose PopupOpenClose
    {
        get;
        set;
    }

    public PopupAnimation PopupAnimation
    {
        get;
        set;
    }

    public bool AutoCenter
    {
        get;
        set;
    }

    public double HorizontalOffset
    {
        get;
        set;
    }

    public double VerticalOffset
    {
        get;
        set;
    }

    public bool UseLegacyOppositePlacementOnly
    {
        get;
        set;
    }

    public bool SurpassOffScreenNudge
    {
        get;
        set;
    }

    public bool UseAbsolutePositioning
    {
        get;
        set;
    }

    public Style Style
    {
        get;
        set;
    }

    public DataTemplate CalloutTemplate
    {
        get;
        set;
    }

    public object Content
    {
        get;
        set;
    }
}
