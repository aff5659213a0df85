/*
 * Shows info callouts one at a time, ordered by priority, and skips any id the settings store has
 * marked Seen. PreparePopup queues at most one PendingPopup per id. TryShowPopup, EnablePopups,
 * the visibility and activation hooks of queued entries, and the close of the active popup all
 * lead to GetNextPendingPopup. That method picks the first queued entry whose target is visible in
 * an active window. Nothing is shown until EnablePopups has been called. A popup whose window is
 * minimized keeps the single slot until the window is restored or closed, or until CloseAll runs.
 * A graceful close saves the id as Seen and then tries the next entry after a short delay.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.Controls.Popups;
using QuareFen.Wpf.Controls.Popups.Helpers;

namespace QuareFen.Wpf.Controls.Callouts;

public class InfoCalloutService : IInfoCalloutService, ICalloutService<InfoCalloutSettings>
{
    /// <summary>
    /// Milliseconds waited both before a show attempt and after a popup closes, so pending
    /// visibility changes in the UI settle before targets are checked.
    /// </summary>
    private const int ShowDelayMs = 100;

    private readonly IInfoPopupSettingsService infoPopupSettingsService;
    private readonly ILogger logger;

    /// <summary>
    /// Queue of prepared popups keyed by their settings' Priority; GetNextPendingPopup walks a
    /// snapshot of it in the order ToArray returns.
    /// </summary>
    private readonly SimplePriorityQueue<PendingPopup, InfoCalloutPriority> pendingPopups =
        new SimplePriorityQueue<PendingPopup, InfoCalloutPriority>(false);

    /// <summary>
    /// The single slot: set by ShowPopup, including while opening is deferred for a minimized
    /// window, and cleared when the popup closes or the deferred open is cancelled.
    /// </summary>
    private CalloutPopup activePopup;
    /// <summary>
    /// Non-null only while a shown popup waits for its minimized window; CloseAll calls it to
    /// release the slot without the popup ever opening.
    /// </summary>
    private Action cancelDeferredOpen;
    /// <summary>
    /// False until EnablePopups runs; PreparePopup still queues entries in the meantime, so they
    /// can all be shown once popups are enabled.
    /// </summary>
    private bool popupsEnabled;

    public InfoCalloutService(IInfoPopupSettingsService infoPopupSettingsService, ILogger logger)
    {
        this.infoPopupSettingsService = infoPopupSettingsService;
        this.logger = logger;
    }

    public event EventHandler<InfoCalloutEventArgs> PopupShown;

    public event EventHandler<InfoCalloutEventArgs> PopupClosed;

    /// <summary>
    /// Only the Seen state counts; any other stored state allows the popup to be queued again.
    /// </summary>
    public bool IsPopupAlreadySeen(string popupId)
    {
        InfoPopupState popupState =
            infoPopupSettingsService.ReadPopupState(popupId);

        return popupState == InfoPopupState.Seen;
    }

    /// <summary>
    /// Only queues the popup; it appears when TryShowPopup runs or a hook fires, and a second call
    /// with an id already queued or already Seen is ignored.
    /// </summary>
    public void PreparePopup(InfoCalloutSettings settings, FrameworkElement placementTarget)
    {
        // Only show popup if it has not been shown
        if (IsPopupAlreadySeen(settings.Id) == false)
        {
            // If popup is already on the queue, do not add another copy, just ignore the action
            if (!pendingPopups.Any(p => p.Settings.Id == settings.Id))
            {
                // TryShowPopup is handed to the entry as its callback, so a tracked target
                // becoming visible, or its window activating, triggers a show attempt.
                PendingPopup pendingPopup = new(
                    logger,
                    settings,
                    placementTarget,
                    TryShowPopup);

                pendingPopups.Add(pendingPopup, settings.Priority);
            }
        }
    }

    /// <summary>
    /// Nothing happens if a popup holds the slot or popups are not enabled.
    /// </summary>
    public async Task TryShowPopup()
    {
        // Allow only one popup at a time to show and check if popups are enabled
        if (activePopup == null && popupsEnabled)
        {
            // Small delay so UI can update (Visibility of any pending)
            await Task.Delay(ShowDelayMs);

            // Checked again after the delay because another call may have taken the slot during
            // the await: if two hooks fire within 100 ms, both pass the first check, but only the
            // first to resume shows a popup.
            if (activePopup == null)
            {
                PendingPopup pendingPopup = GetNextPendingPopup();

                if (pendingPopup != null)
                {
                    ShowPopup(pendingPopup.Settings, pendingPopup.PlacementTarget);
                }
            }
        }
    }

    /// <summary>
    /// Only the first call has an effect; later calls neither retry nor show anything.
    /// </summary>
    public async Task EnablePopups()
    {
        if (popupsEnabled == false)
        {
            popupsEnabled = true;
            await TryShowPopup();
        }
    }

    /// <summary>
    /// While an open is deferred, this releases the slot and unhooks the window; otherwise it
    /// closes the visible popup. Entries still queued are left in place.
    /// </summary>
    public void CloseAll()
    {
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
    /// Builds the popup from the settings plus the info fields, and takes the slot even when
    /// opening has to wait for the window to be restored.
    /// </summary>
    private void ShowPopup(InfoCalloutSettings settings, FrameworkElement placementTarget)
    {
        InfoCalloutPopup calloutPopup = new InfoCalloutPopup
        {
            Placement = settings.DesiredPlacement,
            PopupOpenClose = settings.PopupOpenClose,
            PopupAnimation = settings.PopupAnimation,
            AutoCenter = settings.AutoCenter,
            HorizontalOffset = settings.HorizontalOffset,
            VerticalOffset = settings.VerticalOffset,
            UseLegacyOppositePlacementOnly = settings.UseLegacyOppositePlacementOnly,
            SurpassOffScreenNudge = settings.SurpassOffScreenNudge,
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

        // Gives the popup its own logical focus scope, so focus inside the callout is tracked
        // apart from the window's focus.
        FocusManager.SetIsFocusScope(calloutPopup, true);

        // The slot is taken before the window state is checked, so a popup waiting on a minimized
        // window still blocks every other popup.
        activePopup = calloutPopup;

        Window placementWindow = Window.GetWindow(placementTarget);
        if (placementTarget != null)
        {
            if (placementWindow.WindowState != WindowState.Minimized)
            {
                CalloutShow();
            }

            // Listen to when window goes back from minimized state so callout can show again
            else
            {
                // Restores that happen after the slot was released are ignored, and so is any
                // state change that still leaves the window minimized.
                void OnWindowStateChanged(object sender, EventArgs e)
                {
                    if (activePopup != null)
                    {
                        if (sender is Window window)
                        {
                            if (window.WindowState != WindowState.Minimized)
                            {
                                // The handlers are removed before showing, so a later minimize and
                                // restore cannot open the popup a second time.
                                StopWaiting();

                                CalloutShow();
                            }
                        }
                    }
                }

                // Closing the window, or CloseAll, while it is still minimized gives the slot
                // back, so later popups can show.
                void CancelDeferredOpen()
                {
                    StopWaiting();
                    // The slot is cleared only if it still holds this popup, so a popup shown
                    // since then is left alone.
                    if (activePopup == calloutPopup)
                    {
                        activePopup = null;
                    }
                }

                // Removes both window handlers and clears cancelDeferredOpen, so afterwards
                // CloseAll falls back to closing the open popup.
                void StopWaiting()
                {
                    placementWindow.StateChanged -= OnWindowStateChanged;
                    placementWindow.Closed -= OnWindowClosed;
                    cancelDeferredOpen = null;
                }

                void OnWindowClosed(object sender, EventArgs e) => CancelDeferredOpen();

                cancelDeferredOpen = CancelDeferredOpen;
                placementWindow.StateChanged += OnWindowStateChanged;
                placementWindow.Closed += OnWindowClosed;
            }
        }

        // Subscribes to Closed only once the popup is really opened, so a deferred popup that is
        // cancelled never runs the close handling.
        void CalloutShow()
        {
            calloutPopup.IsOpen = true;
            calloutPopup.Closed += CalloutPopup_Closed;
            PopupShown?.Invoke(activePopup, new InfoCalloutEventArgs { FeatureId = (calloutPopup as InfoCalloutPopup)?.PopupId });
        }
    }

    /// <summary>
    /// Unsubscribes first, so each popup runs the close handling only once; the async continuation
    /// is started without being awaited.
    /// </summary>
    private void CalloutPopup_Closed(object sender, PopupClosedEventArgs e)
    {
        if (sender is InfoCalloutPopup popup)
        {
            popup.Closed -= CalloutPopup_Closed;

            OnCalloutPopupClosed(popup, e).Forget(ErrorHandler.DoNothing);
        }
    }

    /// <summary>
    /// Order matters: listeners are told, the slot is freed, a graceful close saves Seen without
    /// awaiting (errors go to the logger), and then after the delay the next entry is tried. A
    /// close that is not graceful leaves the id unsaved, so a later PreparePopup can queue it
    /// again.
    /// </summary>
    private async Task OnCalloutPopupClosed(
        InfoCalloutPopup popup,
        PopupClosedEventArgs e)
    {
        PopupClosed?.Invoke(popup, new InfoCalloutEventArgs { FeatureId = popup.PopupId });

        activePopup = null;

        // If popup was closed gracefully, save it to settings
        if (e.IsGraceful)
        {
            string popupId = popup.PopupId;

            infoPopupSettingsService
                .SavePopupState(popupId, InfoPopupState.Seen)
                .Forget(logger);
        }

        await Task.Delay(ShowDelayMs);

        // If another popup is still pending, show it
        if (activePopup == null)
        {
            PendingPopup pendingPopup = GetNextPendingPopup();

            if (pendingPopup != null)
            {
                ShowPopup(pendingPopup.Settings, pendingPopup.PlacementTarget);
            }
        }
    }

    /// <summary>
    /// Iterates a snapshot because entries are removed during the loop. The first entry whose
    /// target is visible in an active window is taken, removed and unhooked. Entries passed over
    /// stay queued only if they track visibility. For example, with A (untracked, hidden), B
    /// (tracked, hidden) and C (visible in an active window), A is dropped, B stays and C is
    /// returned; entries after C are not looked at.
    /// </summary>
    private PendingPopup GetNextPendingPopup()
    {
        PendingPopup result = null;

        foreach ((InfoCalloutPriority _, PendingPopup pendingPopup) in pendingPopups.ToArray())
        {
            if (pendingPopup != null)
            {
                Window window = Window.GetWindow(pendingPopup.PlacementTarget);

                // If target placement is visible, set is as pending popup to be shown
                if (pendingPopup.PlacementTarget.IsVisible && window?.IsActive == true)
                {
                    result = pendingPopup;

                    // Only remove the pending popup if was found
                    pendingPopups.Remove(pendingPopup, pendingPopup.Settings.Priority);

                    pendingPopup.CleanHooks();

                    break;
                }

                // If do not aiming for a visibility change, remove it from pending
                if (pendingPopup.Settings.TrackPlacementTargetVisibility == false)
                {
                    pendingPopups.Remove(pendingPopup, pendingPopup.Settings.Priority);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// A queued request. When its settings track visibility, it hooks the target's visibility and
    /// its window's activation, and calls back when the target can be seen in the active window.
    /// </summary>
    private class PendingPopup
    {
        private readonly ILogger logger;
        private readonly Func<Task> onCanPopupBeShown;

        public PendingPopup(
            ILogger logger,
            InfoCalloutSettings settings,
            FrameworkElement placementTarget,
            Func<Task> onCanPopupBeShown)
        {
            this.logger = logger;
            this.onCanPopupBeShown = onCanPopupBeShown;

            Settings = settings;
            PlacementTarget = placementTarget;

            if (Settings.TrackPlacementTargetVisibility)
            {
                PlacementTarget.IsVisibleChanged += PlacementTarget_IsVisibleChanged;

                Window window = Window.GetWindow(placementTarget);
                if (window != null)
                {
                    // The window is looked up when the entry is created; if the target is not yet
                    // in a window, only the visibility hook is added.
                    window.Activated += PlacementTargetWindow_Activated;
                }
            }
        }

        public InfoCalloutSettings Settings
        {
            get;
        }

        public FrameworkElement PlacementTarget
        {
            get;
        }

        /// <summary>
        /// Must run when the entry leaves the queue, so its callbacks stop triggering show
        /// attempts.
        /// </summary>
        public void CleanHooks()
        {
            PlacementTarget.IsVisibleChanged -= PlacementTarget_IsVisibleChanged;

            Window window = Window.GetWindow(PlacementTarget);
            if (window != null)
            {
                window.Activated -= PlacementTargetWindow_Activated;
            }
        }

        /// <summary>
        /// Activation counts only while the target is visible; the resulting task is not awaited,
        /// and its errors go to the logger.
        /// </summary>
        private void PlacementTargetWindow_Activated(object sender, EventArgs e)
        {
            if (PlacementTarget.IsVisible)
            {
                onCanPopupBeShown.Invoke().Forget(logger);
            }
        }

        /// <summary>
        /// Becoming visible counts only if the window is currently active; turning invisible is
        /// ignored.
        /// </summary>
        private void PlacementTarget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Window window = Window.GetWindow(PlacementTarget);

            if ((bool)e.NewValue && window?.IsActive == true)
            {
                onCanPopupBeShown.Invoke().Forget(logger);
            }
        }
    }
}
