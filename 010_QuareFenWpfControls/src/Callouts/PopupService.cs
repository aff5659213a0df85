/*
 * Opens callout popups straight away, holding one prepared popup at a time and tracking every
 * opened popup in a set until it closes. PreparePopup builds the popup only when the target is
 * inside a window and is visible, and a newer popup replaces an earlier unshown one. TryShowPopup
 * then opens it, records it and raises PopupShown. The Closed handler wired in CreatePopup removes
 * each popup from the set and raises PopupClosed, so every close path is reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using QuareFen.Wpf.Controls.Popups;

namespace QuareFen.Wpf.Controls.Callouts
{
    public class PopupService : IPopupService<CalloutPopupSettings>
    {
        public event EventHandler<CalloutPopupEventArgs>? PopupShown;

        public event EventHandler<CalloutPopupClosedEventArgs>? PopupClosed;

        public void PreparePopup(CalloutPopupSettings settings, FrameworkElement placementTarget)
        {
            var parentWindow = Window.GetWindow(placementTarget);
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (parentWindow == null || !placementTarget.IsVisible)
            {
                return;
            }

            var popup = CreatePopup(settings, placementTarget);
            pendingPopupState = new ActivePopupState(popup, settings);
        }

        

        public Task TryShowPopup()
        {
            // Without a prepared popup this does nothing. The slot is emptied after showing, so a
            // second call cannot reopen the same popup.
            if (pendingPopupState != null)
            {
                pendingPopupState.Popup.IsOpen = true;
                activePopups.Add(pendingPopupState.Popup);

                PopupShown?.Invoke(pendingPopupState.Popup, new CalloutPopupEventArgs
                {
                    CalloutViewModel = pendingPopupState.Settings.CalloutViewModel
                });
                pendingPopupState = null;
            }

            return Task.CompletedTask;
        }

        

        public void CloseAll()
        {
            // The set is copied first because closing a popup may run its Closed handler, which
            // removes it from activePopups during the loop.
            foreach (var popup in activePopups.ToList())
            {
                popup.IsOpen = false;
            }

            // Popups closed here raise PopupClosed from their Closed handler, as any other close does.
            activePopups.Clear();
        }

        public void Close(Callout callout)
        {
            // A callout that is not among the open popups is ignored.
            var popup = activePopups.FirstOrDefault(cp => cp.Callout == callout);
            if (popup != null)
            {
                popup.IsOpen = false;
                // If the Closed handler has already removed the popup, this Remove just returns
                // false.
                activePopups.Remove(popup);
            }
        }

        protected CalloutPopup CreatePopup(CalloutPopupSettings settings, FrameworkElement placementTarget)
        {
            var calloutPopup = settings.CreatePopup();
            calloutPopup.PlacementTarget = placementTarget;
            // The lambda captures this popup and its settings, so PopupClosed reports the right
            // view model however the close started.
            calloutPopup.Closed += (_, e) =>
            {
                activePopups.Remove(calloutPopup);
                PopupClosed?.Invoke(calloutPopup, new CalloutPopupClosedEventArgs
                {
                    CalloutViewModel = settings.CalloutViewModel,
                    IsGraceful = e.IsGraceful
                });
            };

            return calloutPopup;
        }

        private readonly HashSet<CalloutPopup> activePopups = [];
        private ActivePopupState? pendingPopupState;
        private CalloutPopupSettings? pendingPopupSettings;
        // ReSharper disable once NotAccessedPositionalProperty.Local
        private record ActivePopupState(CalloutPopup Popup, CalloutPopupSettings Settings);
    }
}
