/*
 * Opens callout popups for the plain callout behavior in two steps. PreparePopup builds a popup
 * into a single pending slot when the target is in a window and visible. TryShowPopup opens
 * whatever popup is in that slot and records it in a set of active popups. CloseAll and Close
 * later shut popups from that set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace GalreRex.Framework.Wpf.Controls.Callouts
{
    class CalloutService : ICalloutService<CalloutSettings>
    {
        private readonly HashSet<Popups.CalloutPopup> activePopups = new HashSet<Popups.CalloutPopup>();

        public void PreparePopup(CalloutSettings settings, FrameworkElement placementTarget)
        {
            // A target that is not in a window, or is hidden, gets no popup built.
            if (System.Windows.Window.GetWindow(placementTarget) != null && placementTarget.IsVisible)
            {
                pendingPopup = CreatePopup(settings, placementTarget);
            }
        }

        protected Popups.CalloutPopup CreatePopup(CalloutSettings settings, FrameworkElement placementTarget)
        {
            var popup = new Popups.CalloutPopup
            {
                Placement = settings.DesiredPlacement,
                PopupOpenClose = settings.PopupOpenClose,
                PopupAnimation = settings.PopupAnimation,
                AutoCenter = settings.AutoCenter,
                HorizontalOffset = settings.HorizontalOffset,
                VerticalOffset = settings.VerticalOffset,
                UseLegacyOppositePlacementOnly = settings.UseLegacyOppositePlacementOnly,
                UseAbsolutePositioning = settings.UseAbsolutePositioning,
                CalloutStyle = settings.Style,
                ContentTemplate = settings.CalloutTemplate,
                Content = settings.Content,
                PlacementTarget = placementTarget
            };

            return popup;
        }

        public Task TryShowPopup()
        {
            if (pendingPopup == null)
            {
                return Task.CompletedTask;
            }

            pendingPopup.IsOpen = true;
            // The set ignores a popup that is already recorded, so it is tracked only once.
            activePopups.Add(pendingPopup);
            return Task.CompletedTask;
        }

        public void CloseAll()
        {
            activePopups.ForEach(p =>
            {
                p.IsOpen = false; ;
            });

            // Cleared after every popup is closed, so the set holds only open popups.
            activePopups.Clear();
        }

        public void Close(Callout callout)
        {
            // Matches by the popup's Callout; when nothing matches, the call does nothing.
            var popup = activePopups.FirstOrDefault(cp => cp.Callout == callout);
            if (popup != null)
            {
                popup.IsOpen = false;
                activePopups.Remove(popup);
            }
        }

        /// <summary>
        /// Holds only the most recently prepared popup; each successful PreparePopup replaces it.
        /// </summary>
        private Popups.CalloutPopup pendingPopup;
    }
}
