using System.Windows;

namespace MiraLor.HappyFlow;

/// <summary>
/// Result of the support dialog, mapping to its three buttons.
/// </summary>
public enum HappyFlowDialogResponse
{
    /// <summary>User chose the support positive action (Feedback / Rate Us / Quick Invoice).</summary>
    Positive,

    /// <summary>User chose to decline.</summary>
    Negative,

    /// <summary>Dialog dismissed via close-X or Escape.</summary>
    Dismiss
}

/// <summary>
/// Coordinates the "How's it going?" dialog, persisted state, and downstream actions
/// (Rate Us / Report a Bug) for the happy-flow gate.
///
/// Callers notify the processor on document open/save success; the processor decides
/// whether to show the dialog.
/// </summary>
public interface IHappyFlowProcessor
{
    /// <summary>
    /// Notifies the processor that the app has just initialised a document from an open
    /// operation that was confirmed successful.
    /// </summary>
    void ProcessSuccessfulDocumentOpen(Window ownerWindow, object documentIdentity);

    /// <summary>
    /// Notifies the processor that a save operation has completed successfully. When
    /// <paramref name="deferPresentationUntilIdle"/> is true, the dialog is shown after the UI thread is idle.
    /// Returns whether the save path counted toward the trigger value.
    /// </summary>
    bool ProcessSuccessfulDocumentSave(Window ownerWindow, object documentIdentity,
        bool deferPresentationUntilIdle = false);

    /// <summary>Cancels a deferred idle presentation scheduled by the last deferred save.</summary>
    void CancelPendingPrompt(Window ownerWindow, object documentIdentity);

    /// <summary>
    /// Cancels all pending deferred presentations for the window.
    /// </summary>
    void CancelPendingPrompt(Window ownerWindow);
}
