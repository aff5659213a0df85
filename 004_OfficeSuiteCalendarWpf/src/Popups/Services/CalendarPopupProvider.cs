/*
 * Creates the calendar's three shared popups on demand and returns the same instance on every
 * later read. Each Lazy runs its factory on the first read of the matching property. Passing false
 * means the Lazy does no locking, so creation is not guarded across threads. Each factory reads a
 * style from the application resources by key, sets placement and open/close behaviour, and makes
 * the popup its own focus scope.
 */
namespace OfficeSuite.Calendar.Wpf.Popups.Services;

using QuareFen.Wpf.Controls.Popups;
using OfficeSuite.Calendar.Wpf.Popups.Contracts;
using System;
using System.Windows;
using System.Windows.Input;

internal class CalendarPopupProvider : ICalendarPopupProvider
{
    private readonly Lazy<CalloutPopup> eventPopupLazy;
    private readonly Lazy<OfficeSuitePopup> groupHeaderPopupLazy;
    private readonly Lazy<OfficeSuitePopup> miniCalendarPopupLazy;

    public CalendarPopupProvider()
    {
        this.eventPopupLazy = new Lazy<CalloutPopup>(this.CreateEventPopup, false);
        this.groupHeaderPopupLazy = new Lazy<OfficeSuitePopup>(this.CreateGroupHeaderPopup, false);
        this.miniCalendarPopupLazy = new Lazy<OfficeSuitePopup>(this.CreateMiniCalendarPopup, false);
    }

    private CalloutPopup CreateEventPopup()
    {
        // Builds a hover-driven callout with OpenTimeout and CloseTimeout of 1000. It opens at the
        // mouse, to the right of its target, and centers itself.
        var calloutStyle = (Style)Application.Current.Resources["EventPopupStyle"];

        var popup = new CalloutPopup
        {
            CalloutStyle = calloutStyle,
            UseAbsolutePositioning = false,
            OpenTimeout = 1000,
            CloseTimeout = 1000,
            PopupOpenClose = PopupOpenClose.Hover,
            AutoCenter = true,
            Placement = System.Windows.Controls.Primitives.PlacementMode.Right,
            OpenAtMouse = true,
            IsOpen = false,
            NonTopmost = true,
            UseLegacyOppositePlacementOnly = true,
            ForwardKeyEventsToPlacementTarget = true,
        };

        // Making the popup a focus scope tracks keyboard focus inside it separately from the
        // window's focus.
        FocusManager.SetIsFocusScope(popup, true);

        return popup;
    }

    private OfficeSuitePopup CreateGroupHeaderPopup()
    {
        // Uses PopupOpenClose.None, so hovering neither opens nor closes it. The service opens it
        // by setting IsOpen after loading the day's events.
        var groupHeaderPopupStyle = (Style)Application.Current.Resources["GroupHeaderPopupStyle"];

        var child = new OfficeSuitePopupContent
        {
            Style = groupHeaderPopupStyle,
        };

        var popup = new OfficeSuitePopup
        {
            Child = child,
            UseAbsolutePositioning = false,
            PopupOpenClose = PopupOpenClose.None,
            StaysOpen = false,
            Placement = System.Windows.Controls.Primitives.PlacementMode.Center,
            IsOpen = false,
            NonTopmost = true,
            UseLegacyOppositePlacementOnly = true,
            AllowsTransparency = true,
        };

        FocusManager.SetIsFocusScope(popup, true);

        return popup;
    }

    private OfficeSuitePopup CreateMiniCalendarPopup()
    {
        var calloutStyle = (Style)Application.Current.Resources["MiniCalendarPopupStyle"];

        // Built as a CalloutPopup but exposed as OfficeSuitePopup. It opens on hover above its
        // target and allows transparency.
        var popup = new CalloutPopup
        {
            CalloutStyle = calloutStyle,
            UseAbsolutePositioning = false,
            OpenTimeout = 1000,
            CloseTimeout = 1000,
            PopupOpenClose = PopupOpenClose.Hover,
            Placement = System.Windows.Controls.Primitives.PlacementMode.Top,
            AutoCenter = true,
            IsOpen = false,
            NonTopmost = true,
            UseLegacyOppositePlacementOnly = true,
            AllowsTransparency = true,
        };

        FocusManager.SetIsFocusScope(popup, true);

        return popup;
    }

    public CalloutPopup EventPopup => this.eventPopupLazy.Value;

    public OfficeSuitePopup GroupHeaderPopup => this.groupHeaderPopupLazy.Value;

    public OfficeSuitePopup MiniCalendarPopup => this.miniCalendarPopupLazy.Value;
}
