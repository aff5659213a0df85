using System;

namespace QuareFen.Feedback;

/// <summary>
/// Sends the recorded feedback packages in the background.
/// </summary>
public interface IFeedbackUploadCoordinator
{
    /// <summary>True while a feedback package is on its way.</summary>
    bool IsSending { get; }

    /// <summary>What the upload is doing now, or null.</summary>
    string StatusText { get; }

    /// <summary>The share of the package sent, from 0 to 1.</summary>
    event EventHandler<double> ProgressChanged;

    event EventHandler<FeedbackUploadFinishedEventArgs> Finished;

    /// <summary>Starts sending a take; a resend is a take that failed before.</summary>
    void Start(FeedbackSubmission take, bool resend);

    void Cancel();
}
