using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.Controls.Popups;

namespace QuareFen.Wpf.Controls.Callouts
{
    /// <summary>
    /// Queues popup requests based on the placement target timeline, so that the do not appear all at once, in the
    /// worst case scenario. The popup is going to be shown only when its placement target is visible. Internally,
    /// this class pretty much works like <see cref="PopupService"/>, but it just postpones the popup's lifetime
    /// based on its placement target.
    /// </summary>
    public class PendingPopupService : IPendingPopupService
    {
        // CalloutPopup relies on the placement target being in the Window.Content. This is done so that
        // Popup.PlacementTarget.GetWindow() can safely go there. This is required for binding the model search
        // to CP window, etc. In addition to that, CalloutPopup.Loaded needs to happen immediately after
        // Popup.IsOpen = true, otherwise the silly discrepancy about open ness is going to begin between these two
        // properties.
        // In the end, our popup calls Popup.IsOpen = true, and the CalloutPopup.Loaded is going to take place if
        // Popup.PlacementTarget = activePopup.PopupSettings.PlacementTarget is already in the visual tree.
        // Now the problem is, when a window is restored after being minimized, its Visibility property <> Collapsed,
        // but its content is actually hidden, because the Window itself is hidden. This is why CalloutPopup.Loaded
        // is never going to be called, because the placement target is not visible. Using Popup.IsVisibleChanged
        // makes no difference because the changed value in that case is always false. Hence, the Popup remains
        // inactive until the placement target actually becomes visible. 
        public PendingPopupService(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Raised with the CalloutPopup as sender, after IsOpen has been set, which may wait until
        /// the placement window leaves the minimized state.
        /// </summary>
        public event EventHandler<CalloutPopupEventArgs>? PopupShown;
        /// <summary>
        /// Raised with the closed CalloutPopup as sender, before the active state is cleared and
        /// the next pending popup is tried.
        /// </summary>
        public event EventHandler<CalloutPopupClosedEventArgs>? PopupClosed;

        public bool HasPendingPopups => pendingPopups.Any();
        public string? ActivePopupId => activePopupState?.Settings.CalloutViewModel.Id;

        public void PreparePopup(PendingPopupSettings settings, FrameworkElement placementTarget)
        {
            // Ids are unique across the queue, so preparing the same id twice keeps the first
            // request and its hooks; the currently active popup is not part of this check.
            if (pendingPopups.All(p => p.Id != settings.Id))
            {
                // The popup subscribes itself to visibility, enabled and window activation
                // changes, and calls back into TryShowPopup when any of them may allow it to
                // appear.
                var pendingPopup = new PendingPopup(logger, settings, placementTarget, TryShowPopup);

                pendingPopups.Add(pendingPopup, settings.Priority);
            }
        }

        public bool RemovePopup(string id)
        {
            var removed = false;

            // A queued popup is dropped without ever being shown; only when the id is not queued
            // is the active popup closed instead.
            var itemToRemove = pendingPopups.FirstOrDefault(x => x.Id == id);

            if (itemToRemove != null)
            {
                pendingPopups.Remove(itemToRemove);
                itemToRemove.CleanHooks();

                removed = true;
            }
            else if (activePopupState != null
                     && activePopupState.Settings.CalloutViewModel.Id == id)
            {
                if (activePopupState.Popup.IsOpen)
                {
                    activePopupState.Popup.Close(false, false);
                }
                else
                {
                    activePopupState.Popup.Loaded -= CalloutPopup_Loaded;
                    activePopupState.Popup.Unloaded -= CalloutPopup_Unloaded;
                    activePopupState = null;
                    // One still waiting for its minimized window stops waiting, as in CloseAll.
                    cancelDeferredOpen?.Invoke();

                    TryShowPopup().Forget(logger);
                }

                removed = true;
            }

            return removed;
        }

        public async Task TryShowPopup()
        {
            // Nothing is shown before EnablePopups has been called, and never while another popup
            // is active.
            if (activePopupState == null
                && popupsEnabled)
            {
                // Several triggers can fire together; after the delay the active state is checked
                // again so that only one of them opens a popup.
                await Task.Delay(ShowDelayMs);

                if (activePopupState == null)
                {
                    var pendingPopup = GetNextPendingPopup();

                    if (pendingPopup != null)
                    {
                        ShowPopup(pendingPopup.Settings.PopupSettings, pendingPopup.PlacementTarget);
                    }
                }
            }
        }

        public async Task EnablePopups()
        {
            if (!popupsEnabled)
            {
                popupsEnabled = true;

                // Popups queued while disabled got no chance to show, so the queue is tried once
                // now.
                await TryShowPopup();
            }
        }

        public void CloseAll()
        {
            // A popup still waiting for its minimized window is given up, not left to open on
            // restore.
            cancelDeferredOpen?.Invoke();

            if (activePopupState != null)
            {
                // Only the active popup is closed; queued popups stay queued and may show
                // afterwards.
                activePopupState.Popup.IsOpen = false;
            }
        }

        private void ShowPopup(CalloutPopupSettings settings, FrameworkElement placementTarget)
        {
            var calloutPopup = settings.CreatePopup();
            calloutPopup.PlacementTarget = placementTarget;

            calloutPopup.Loaded += CalloutPopup_Loaded;
            calloutPopup.Unloaded += CalloutPopup_Unloaded;

            FocusManager.SetIsFocusScope(calloutPopup, true);

            // Set before the window check so that a popup waiting for restore still blocks others
            // and can be removed by id.
            activePopupState = new ActivePopupState(calloutPopup, settings);

            var placementWindow = Window.GetWindow(placementTarget);

            if (placementTarget != null)
            {
                if (placementWindow.WindowState != WindowState.Minimized)
                {
                    InvokePopupShown();

                    return;
                }

                // A minimized window keeps its content hidden, so Loaded would not fire; opening
                // is deferred until the window state changes.
                cancelDeferredOpen = CancelDeferredOpen;
                placementWindow.StateChanged += PlacementTargetWindow_StateChanged;
                placementWindow.Closed += PlacementTargetWindow_Closed;
            }

            return;

            void PlacementTargetWindow_StateChanged(object? sender, EventArgs e)
            {
                if (activePopupState?.Popup == calloutPopup)
                {
                    if (sender is Window senderWindow
                        && senderWindow.WindowState != WindowState.Minimized)
                    {
                        // Unsubscribes on the first non-minimized state so the popup is opened
                        // once only.
                        StopWaiting();

                        InvokePopupShown();
                    }
                }
            }

            // Closing the window, or CloseAll, while it is still minimized gives the slot back,
            // so later popups can show.
            void CancelDeferredOpen()
            {
                StopWaiting();
                if (activePopupState?.Popup == calloutPopup)
                {
                    calloutPopup.Loaded -= CalloutPopup_Loaded;
                    calloutPopup.Unloaded -= CalloutPopup_Unloaded;
                    activePopupState = null;
                }
            }

            void StopWaiting()
            {
                placementWindow.StateChanged -= PlacementTargetWindow_StateChanged;
                placementWindow.Closed -= PlacementTargetWindow_Closed;
                if (cancelDeferredOpen == (Action)CancelDeferredOpen)
                {
                    cancelDeferredOpen = null;
                }
            }

            void PlacementTargetWindow_Closed(object? sender, EventArgs e) => CancelDeferredOpen();

            void InvokePopupShown()
            {
                calloutPopup.IsOpen = true;
                // Closed is hooked only after the popup is really opened, so a popup still waiting
                // for restore never reports a close.
                calloutPopup.Closed += CalloutPopup_Closed;

                PopupShown?.Invoke(activePopupState!.Popup, new CalloutPopupEventArgs
                {
                    CalloutViewModel = activePopupState.Settings.CalloutViewModel
                });
            }
        }

        private void CalloutPopup_Loaded(object sender, RoutedEventArgs e)
        {
            // Reopens a popup that was unloaded, for example by the window being hidden, unless
            // its view model reports it was closed gracefully or it is already open.
            if (sender is CalloutPopup popup
                && activePopupState!.HasBeenUnloaded
                && !activePopupState.Settings.CalloutViewModel.IsClosedGracefully
                && !popup.IsOpen)
            {
                popup.IsOpen = true;
            }
        }

        private void CalloutPopup_Unloaded(object sender, RoutedEventArgs e)
        {
            if (sender is CalloutPopup)
            {
                activePopupState!.HasBeenUnloaded = true;
            }
        }

        private void CalloutPopup_Closed(object? sender, PopupClosedEventArgs e)
        {
            // We know it's a CalloutPopup.
            if (sender is CalloutPopup popup)
            {
                popup.Closed -= CalloutPopup_Closed;

                // Errors from the async close handling are discarded.
                OnCalloutPopupClosed(e).Forget(ErrorHandler.DoNothing);
            }
        }

        private async Task OnCalloutPopupClosed(PopupClosedEventArgs e)
        {
            // We can just use a safe call, because we know the activePopupState isn't null at this point.
            PopupClosed?.Invoke(activePopupState!.Popup, new CalloutPopupClosedEventArgs
            {
                CalloutViewModel = activePopupState.Settings.CalloutViewModel,
                IsGraceful = e.IsGraceful
            });

            activePopupState.Popup.Loaded -= CalloutPopup_Loaded;
            activePopupState.Popup.Unloaded -= CalloutPopup_Unloaded;
            // Cleared before the delay so that a TryShowPopup running meanwhile can pick the next
            // popup; the check after the delay stops a second one.
            activePopupState = null;

            await Task.Delay(ShowDelayMs);

            if (activePopupState == null)
            {
                var pendingPopup = GetNextPendingPopup();

                if (pendingPopup != null)
                {
                    ShowPopup(pendingPopup.Settings.PopupSettings, pendingPopup.PlacementTarget);
                }
            }
        }

        private PendingPopup? GetNextPendingPopup()
        {
            PendingPopup? result = null;

            // A snapshot is iterated because the matching entry is removed from the queue inside
            // the loop.
            var items = pendingPopups.ToArray();

            foreach (var (priority, pendingPopup) in items)
            {
                if (pendingPopup != null)
                {
                    var parentWindow = Window.GetWindow(pendingPopup.PlacementTarget);

                    // The first entry in priority order whose target is visible in an active
                    // window and whose settings are enabled wins; others remain queued.
                    if (pendingPopup.PlacementTarget.IsVisible
                        && parentWindow?.IsActive == true
                        && pendingPopup.Settings.IsEnabled)
                    {
                        result = pendingPopup;

                        pendingPopups.Remove(pendingPopup, priority);
                        // The chosen popup no longer needs its triggers, and leaving them would
                        // call TryShowPopup again.
                        pendingPopup.CleanHooks();

                        break;
                    }
                }
            }

            return result;
        }

        private const int ShowDelayMs = 100;

        private readonly ILogger logger;
        private ActivePopupState? activePopupState;
        private Action? cancelDeferredOpen;
        private bool popupsEnabled;
        /// <summary>
        /// Ordered by PendingPopupPriority, so lower enum values are served first.
        /// </summary>
        private readonly SimplePriorityQueue<PendingPopup, PendingPopupPriority> pendingPopups = new(false);

        private class PendingPopup
        {
            public PendingPopup(ILogger logger, PendingPopupSettings settings, FrameworkElement placementTarget, Func<Task> onCanPopupBeShown)
            {
                this.logger = logger;
                Settings = settings;
                this.onCanPopupBeShown = onCanPopupBeShown;
                PlacementTarget = placementTarget;
                Id = settings.Id;

                PlacementTarget.IsVisibleChanged += PlacementTarget_IsVisibleChanged;

                settings.IsEnabledChanged += Settings_IsEnabledChanged;

                // This may take a while to materialize. It can be null too.
                var parentWindow = Window.GetWindow(placementTarget);

                if (parentWindow != null)
                {
                    parentWindow.Activated += PlacementTargetWindow_Activated;
                }
            }

            private void Settings_IsEnabledChanged(object? sender, bool e)
            {
                if (e)
                {
                    // Fire and forget; exceptions from the returned task are not observed here.
                    onCanPopupBeShown(); // Return value is deliberately ignored.
                }
            }

            public PendingPopupSettings Settings { get; }
            public FrameworkElement PlacementTarget { get; }
            public string Id { get; }

            public void CleanHooks()
            {
                PlacementTarget.IsVisibleChanged -= PlacementTarget_IsVisibleChanged;

                Settings.IsEnabledChanged -= Settings_IsEnabledChanged;

                var parentWindow = Window.GetWindow(PlacementTarget);
                if (parentWindow != null)
                {
                    parentWindow.Activated -= PlacementTargetWindow_Activated;
                }
            }

            private void PlacementTargetWindow_Activated(object? sender, EventArgs e)
            {
                // Unnecessary check, but just in case...
                if (PlacementTarget.IsVisible)
                {
                    onCanPopupBeShown().Forget(logger);
                }
            }

            private void PlacementTarget_IsVisibleChanged(object? sender, DependencyPropertyChangedEventArgs e)
            {
                var parentWindow = Window.GetWindow(PlacementTarget);

                // Only a change to visible in an already active window triggers a show; otherwise
                // window activation triggers it later.
                if ((bool)e.NewValue
                    && parentWindow?.IsActive == true)
                {
                    onCanPopupBeShown().Forget(logger);
                }
            }

            private readonly ILogger logger;
            private readonly Func<Task> onCanPopupBeShown;
        }

        /// <summary>
        /// HasBeenUnloaded is set by Unloaded and lets Loaded tell a reload from the first load.
        /// </summary>
        private record ActivePopupState(CalloutPopup Popup, CalloutPopupSettings Settings)
        {
            public bool HasBeenUnloaded { get; set; }
        }
    }
}
