using System;
using System.Threading.Tasks;
using System.Windows;

namespace QuareFen.Wpf.Controls.Callouts;

/// <summary>
/// The settings type is contravariant, so a service for a base settings type can stand in for a
/// derived one.
/// </summary>
public interface IPopupService<in TPopupSettings>
{
    /// <summary>
    /// Subscribe to this event only after calling PreparePopup to avoid false positives.
    /// </summary>
    event EventHandler<CalloutPopupEventArgs>? PopupShown;

    event EventHandler<CalloutPopupClosedEventArgs>? PopupClosed;

    /// <summary>
    /// Registers a popup with its settings and the element it is placed against.
    /// </summary>
    void PreparePopup(TPopupSettings settings, FrameworkElement placementTarget);
    Task TryShowPopup();
    void CloseAll();
}
