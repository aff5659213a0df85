using System;

namespace MiraLor.DialogServices;

/// <summary>
/// The session's engagement flag: set by the first engagement dialog that shows, which raises EngagementDialogShown
/// so that the other flows stand down.
/// </summary>
public class EngagementDialogsSessionState : IEngagementDialogsSessionState
{
    private bool wasEngagementDialogShown;

    public event EventHandler EngagementDialogShown;

    public bool WasEngagementDialogShown
    {
        get => wasEngagementDialogShown;
        set
        {
            bool shownNow = value && !wasEngagementDialogShown;
            wasEngagementDialogShown = value;
            if (shownNow)
            {
                EngagementDialogShown?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
