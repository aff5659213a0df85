/*
 * Queues info callouts and shows them one at a time, each id only until it is marked seen.
 * PreparePopup skips ids that are already seen or already queued and adds the rest to a priority
 * queue. Once EnablePopups has been called, TryShowPopup waits briefly and opens the first queued
 * callout whose target is visible in the active window. When that popup closes, a graceful close
 * marks it seen and the next callout is tried after the same delay. Queued callouts that track
 * their target retry on their own when it becomes visible or its window is activated; a minimized
 * target window defers opening until it is restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalreRex.Framework.Wpf.Controls.Popups;

namespace GalreRex.Framework.Wpf.Controls.Callouts
{
    class InfoCalloutService : IInfoCalloutService
    {
        /// <summary>
        /// A queued request that holds the settings and target and, when
        /// TrackPlacementTargetVisibility is set, hooks visibility and window activation so the
        /// request can start its own show attempt.
        /// </summary>
        private class PendingPopup
        {
            private readonly ILogger logger;
            private readonly Func<Task> onCanPopupBeShown;

            public PendingPopup(ILogger logger, InfoCalloutSettings settings, FrameworkElement placementTarget, Func<Task> onCanPopupBeShown)
            {
                this.logger = logger;
                this.onCanPopupBeShown = onCanPopupBeShown;
                Settings = settings;
                PlacementTarget = placementTarget;

                // we track placementtarget visibility only when we show callouts about tools
                // that "pop through the session" e.g. a filter side panel inside a frame
                if (Settings.TrackPlacementTargetVisibility)
                {
                    PlacementTarget.IsVisibleChanged += PlacementTarget_IsVisibleChanged;
                    // The window is looked up only once, here; a target not yet in a window gets
                    // only the visibility hook.
                    var placementTargetWindow = System.Windows.Window.GetWindow(placementTarget);
                    if (placementTargetWindow != null)
                    {
                        placementTargetWindow.Activated += PlacementTargetWindow_Activated;
                    }
                }
            }

            private void PlacementTargetWindow_Activated(object sender, EventArgs e)
            {
                // Activation alone is not enough; the target must also be visible.
                if (PlacementTarget.IsVisible)
                    onCanPopupBeShown().Forget(logger);
            }

            private void PlacementTarget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                var window = System.Windows.Window.GetWindow(PlacementTarget);
                // Only a change to visible inside the active window retries; window?.IsActive ==
                // true treats a missing window as inactive.
                if ((bool)e.NewValue && window?.IsActive == true)
                {
                    onCanPopupBeShown()
                        .Forget(logger);
                }
            }

            /// <summary>
            /// Called from GetNextPendingPopup when the request is taken for showing, so its
            /// handlers stop triggering retries.
            /// </summary>
            public void CleanHooks()
            {
                PlacementTarget.IsVisibleChanged -= PlacementTarget_IsVisibleChanged;
                var placementTargetWindow = System.Windows.Window.GetWindow(PlacementTarget);
                if (placementTargetWindow != null)
                {
                    placementTargetWindow.Activated -= PlacementTargetWindow_Activated;
                }
            }

            public InfoCalloutSettings Settings { get; }
            public FrameworkElement PlacementTarget { get; }
        }

        /// <summary>
        /// Wait applied before each show attempt, both after a request and after a popup closes.
        /// </summary>
        private const int ShowDelayMs = 100;
        /// <summary>
        /// Nothing is shown until EnablePopups sets this; requests prepared before that simply wait
        /// in the queue.
        /// </summary>
        private bool popupsEnabled = false;
        private readonly IInfoPopupSettingsService infoPopupSettingsService;
        /// <summary>
        /// Ordered by InfoCalloutPriority; GetNextPendingPopup walks it in that order.
        /// </summary>
        private readonly SimplePriorityQueue<PendingPopup, InfoCalloutPriority> pendingPopups = new SimplePriorityQueue<PendingPopup, InfoCalloutPriority>(false);
        /// <summary>
        /// Set from ShowPopup until the Closed handler or a cancelled minimized wait clears it,
        /// including while waiting for a minimized window, so the slot stays taken.
        /// </summary>
        private CalloutPopup activePopup;
        /// <summary>
        /// Set only while a popup waits for its minimized window to be restored; calling it unhooks
        /// the window handlers and frees the active slot.
        /// </summary>
        private Action cancelDeferredOpen;
        private readonly ILogger logger;

        public InfoCalloutService(IInfoPopupSettingsService infoPopupSettingsService, ILogger logger)
        {
            this.infoPopupSettingsService = infoPopupSettingsService;
            this.logger = logger;
        }

        public bool IsPopupAlreadySeen(string popupId)
        {
            // Any state other than Seen counts as unseen.
            return infoPopupSettingsService.ReadPopupState(popupId) == InfoPopupState.Seen;
        }

        public void PreparePopup(InfoCalloutSettings settings, FrameworkElement placementTarget)
        {
            // When two behaviors use the same id while one is still queued, only one request is
            // kept, and the later settings and target are dropped.
            if (!IsPopupAlreadySeen(settings.Id)
                && pendingPopups.All(p => p.Settings.Id != settings.Id))
            {
                // The callback re-enters TryShowPopup, so the hooks on a tracked target can start
                // a show later.
                var pendingPopup = new PendingPopup(logger, settings, placementTarget, () => TryShowPopup());
                pendingPopups.Add(pendingPopup, settings.Priority);
            }
        }

        public async Task TryShowPopup()
        {
            if (activePopup == null && popupsEnabled == true)
            {
                // activePopup is checked again after the delay, because another attempt or a close
                // handler may have taken the slot during the 100 ms wait.
                await Task.Delay(ShowDelayMs);

                if (activePopup == null)
                {
                    var popup = GetNextPendingPopup();
                    if (popup != null)
                    {
                        ShowPopup(popup.Settings, popup.PlacementTarget);
                    }
                }
            }
        }

        public async Task EnablePopups()
        {
            // Only the first call enables popups and makes a show attempt; later calls do nothing.
            if (!popupsEnabled)
            {
                popupsEnabled = true;
                await TryShowPopup();
            }
        }

        private void ShowPopup(InfoCalloutSettings settings, FrameworkElement placementTarget)
        {
            var calloutPopup = new InfoCalloutPopup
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
                PlacementTarget = placementTarget,
                Title = settings.Title,
                Text = settings.Text,
                PopupId = settings.Id,
                HelpUrl = settings.HelpUrl
            };

            // Makes the popup its own focus scope, so keyboard focus inside it is tracked
            // separately from the window's.
            FocusManager.SetIsFocusScope(calloutPopup, true);

            // The slot is taken before opening, even when opening is deferred for a minimized
            // window, so no other attempt can open a second popup in the meantime.
            activePopup = calloutPopup;

            var placementWindow = System.Windows.Window.GetWindow(placementTarget);
            if (placementTarget != null)
            {
                // With a minimized window the popup is not opened yet: StateChanged opens it once
                // the window leaves the minimized state, and Closed cancels the wait.
                if (placementWindow.WindowState == WindowState.Minimized)
                {
                    EventHandler stateChangedHandler = null;
                    EventHandler windowClosedHandler = null;
                    Action cancel = null;
                    // Unhooks both handlers and clears cancelDeferredOpen and activePopup only
                    // while they still belong to this wait, so a newer wait or popup is left
                    // alone.
                    cancel = () =>
                    {
                        placementWindow.StateChanged -= stateChangedHandler;
                        placementWindow.Closed -= windowClosedHandler;
                        if (cancelDeferredOpen == cancel)
                            cancelDeferredOpen = null;
                        if (activePopup == calloutPopup)
                            activePopup = null;
                    };
                    cancelDeferredOpen = cancel;
                    // Closing the window cancels the wait without advancing the queue; the next
                    // callout waits for a later TryShowPopup.
                    windowClosedHandler = (sender, _args) => cancel();
                    stateChangedHandler = (sender, _args) =>
                    {
                        // Opens on a change to any non-minimized state, such as Normal or
                        // Maximized; a StateChanged that leaves the window minimized keeps
                        // waiting.
                        if (activePopup != null && sender is Window window && window.WindowState != WindowState.Minimized)
                        {
                            placementWindow.StateChanged -= stateChangedHandler;
                            placementWindow.Closed -= windowClosedHandler;
                            if (cancelDeferredOpen == cancel)
                                cancelDeferredOpen = null;
                            calloutPopup.IsOpen = true;
                            // Closed is hooked only once the popup really opens, so marking it
                            // seen and showing the next callout follow an actual close.
                            calloutPopup.Closed += CalloutPopup_Closed;
                        }
                    };
                    placementWindow.StateChanged += stateChangedHandler;
                    placementWindow.Closed += windowClosedHandler;
                }
                else
                {
                    calloutPopup.IsOpen = true;
                    calloutPopup.Closed += CalloutPopup_Closed;
                }

            }
        }

        private void CalloutPopup_Closed(object sender, PopupClosedEventArgs e)
        {
            if (sender is InfoCalloutPopup calloutPopup)
            {
                // Unhooks first, so each popup's close is handled only once.
                calloutPopup.Closed -= CalloutPopup_Closed;
                OnCalloutPopupClosed(calloutPopup, e).Forget();
            }
        }

        private async Task OnCalloutPopupClosed(InfoCalloutPopup popup, PopupClosedEventArgs e)
        {
            // The slot is freed before the delay, so a TryShowPopup during the delay can take it;
            // the check after the delay then skips a second show.
            activePopup = null;

            // Only a graceful close marks the id seen; otherwise the request has already left the
            // queue, so a later PreparePopup can queue the same id again.
            if (e.IsGraceful)
            {
                var id = popup.PopupId;
                infoPopupSettingsService.SavePopupState(id, InfoPopupState.Seen).Forget(logger);
            }

            await Task.Delay(ShowDelayMs);

            if (activePopup == null)
            {
                var nextPopup = GetNextPendingPopup();
                if (nextPopup != null)
                {
                    ShowPopup(nextPopup.Settings, nextPopup.PlacementTarget);
                }
            }
        }

        public void CloseAll()
        {
            // A deferred popup was never opened, so its wait is cancelled instead; an open popup
            // is closed by setting IsOpen to false. The pending queue is kept either way.
            if (cancelDeferredOpen != null)
            {
                cancelDeferredOpen();
            }
            else if (activePopup != null)
            {
                activePopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Walks a snapshot in queue order, because items are removed during the loop. It takes the
        /// first request whose target is visible in the active window, removes it and unhooks it.
        /// Requests passed over that do not track visibility are dropped for good, while tracked
        /// ones stay for a later retry. Example: a queue of A (untracked, hidden), B (tracked,
        /// hidden) and C (visible) returns C and leaves only B queued.
        /// </summary>
        private PendingPopup GetNextPendingPopup()
        {
            PendingPopup result = null;
            foreach (var pendingPopup in pendingPopups.ToArray())
            {
                if (pendingPopup != null)
                {
                    var window = System.Windows.Window.GetWindow(pendingPopup.PlacementTarget);
                    if (pendingPopup.PlacementTarget.IsVisible && window?.IsActive == true)
                    {
                        result = pendingPopup;
                        pendingPopups.Remove(pendingPopup, pendingPopup.Settings.Priority);
                        pendingPopup.CleanHooks();
                        break;
                    }
                    // if popup targets element not only inside active session 
                    // (like side filter panel inside a session) 
                    // then don't clear it instantly from the queue
                    else if (!pendingPopup.Settings.TrackPlacementTargetVisibility)
                    {
                        pendingPopups.Remove(pendingPopup, pendingPopup.Settings.Priority);
                    }
                }
            }

            return result;
        }
    }
}
