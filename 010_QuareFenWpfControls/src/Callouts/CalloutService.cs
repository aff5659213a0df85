/*
 * Builds one callout popup at a time and opens it later, with no queue and no "seen" bookkeeping.
 * PreparePopup turns the settings into a CalloutPopup and holds it as the pending popup.
 * TryShowPopup opens that popup and adds it to a set, and CloseAll and Close use the set to shut
 * popups down. PreparePopup has to run before TryShowPopup, because with nothing pending
 * TryShowPopup does nothing. The pending popup is not cleared after it is shown, so a second
 * TryShowPopup reopens that same popup and the set still holds one entry for it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using QuareFen.Wpf.Controls.Popups;

namespace QuareFen.Wpf.Controls.Callouts;

public class CalloutService : ICalloutService<CalloutSettings>
{
    /// <summary>
    /// Popups opened through TryShowPopup, kept until Close or CloseAll removes them; being a set,
    /// adding the same popup twice leaves one entry.
    /// </summary>
    private readonly HashSet<CalloutPopup> activePopups = new();
    /// <summary>
    /// Most recently prepared popup; it is replaced only when PreparePopup succeeds, so an
    /// unsuitable target leaves the earlier popup pending.
    /// </summary>
    private CalloutPopup pendingPopup;

    public void PreparePopup(CalloutSettings settings, FrameworkElement placementTarget)
    {
        // Window.GetWindow gives null for an element that is not inside a window; such a target,
        // or a hidden one, is skipped without any error.
        Window window = Window.GetWindow(placementTarget);

        // Event listeners need to be added before popup is shown.
        if (window != null && placementTarget.IsVisible)
        {
            pendingPopup = CreatePopup(settings, placementTarget);
        }
    }

    public Task TryShowPopup()
    {
        if (pendingPopup == null)
        {
            return Task.CompletedTask;
        }

        // Simply show the pending popup otherwise
        pendingPopup.IsOpen = true;

        // Keep a reference to it for closing later
        activePopups.Add(pendingPopup);

        return Task.CompletedTask;
    }

    public void CloseAll()
    {
        foreach (CalloutPopup activePopup in activePopups)
        {
            activePopup.IsOpen = false;
        }

        activePopups.Clear();
    }

    public void Close(Callout callout)
    {
        // Only the first popup hosting this callout is closed and forgotten; if none matches,
        // nothing happens.
        CalloutPopup popup = activePopups.FirstOrDefault(cp => cp.Callout == callout);
        if (popup != null)
        {
            popup.IsOpen = false;
            activePopups.Remove(popup);
        }
    }

    /// <summary>
    /// Copies each setting onto a new popup and binds it to the target without opening it; renamed
    /// pairs are DesiredPlacement to Placement, Style to CalloutStyle and CalloutTemplate to
    /// ContentTemplate.
    /// </summary>
    protected CalloutPopup CreatePopup(
        CalloutSettings settings,
        FrameworkElement placementTarget)
    {
        return new CalloutPopup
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
            PlacementTarget = placementTarget
        };
    }
}
