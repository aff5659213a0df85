using System;

namespace MiraLor.DialogServices;

/// <summary>
/// Session flag shared by Onboarding and Push Notifications engagement dialogs.
/// Either dialog reads it before opening; the first one to show due-window dialog sets it
/// so the other stays silent for the rest of the session.
/// </summary>
public interface IEngagementDialogsSessionState
{
    /// <summary>
    /// Lasts for the session only; the first engagement dialog that shows sets it, and the other
    /// dialog checks it and stays hidden.
    /// </summary>
    bool WasEngagementDialogShown { get; set; }

    /// <summary>
    /// Raised when an engagement dialog has been shown, so the other flow can stand down.
    /// </summary>
    event EventHandler EngagementDialogShown;
}
