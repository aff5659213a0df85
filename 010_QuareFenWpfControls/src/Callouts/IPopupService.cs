/*
 * Services take settings and a placement target in PreparePopup, show them in TryShowPopup, and
 * report each shown or closed popup through the two events.
 */
using System;
using System.Windows;
using System.Threading.Tasks;

namespace QuareFen.Wpf.Controls.Callouts
{
    /// <summary>
    /// Because T is contravariant, a service built for a base settings type can be used where one
    /// for a derived type is expected.
    /// </summary>
    public interface IPopupService<in T>
        where T : CalloutPopupSettings
    {
        event EventHandler<CalloutPopupEventArgs>? PopupShown;
        event EventHandler<CalloutPopupClosedEventArgs>? PopupClosed;

        void PreparePopup(T settings, FrameworkElement placementTarget);

        Task TryShowPopup();

        void CloseAll();
    }
}
