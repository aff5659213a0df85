using System;

namespace QuareFen.Feedback;

/// <summary>
/// How the upload of a feedback package ended.
/// </summary>
public enum FeedbackUploadFinish
{
    Completed,
    Cancelled,
    Failure,
}

public sealed class FeedbackUploadFinishedEventArgs : EventArgs
{
    public FeedbackUploadFinishedEventArgs(FeedbackUploadFinish finish)
    {
        Finish = finish;
    }

    public FeedbackUploadFinish Finish { get; }
}
