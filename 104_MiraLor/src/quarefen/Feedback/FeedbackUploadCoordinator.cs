// Stand-in for the feedback upload coordinator. The feedback server that takes the recorded packages cannot be had:
// a take handed to Start is not sent, and the upload finishes at once as a failure, so the recorder offers to retry or
// to save the video. It is never sending, reports no progress, and a cancel has nothing to stop. The program's windows
// ask for it (EldaNix) and read IsSending.
using System;

namespace QuareFen.Feedback;

public sealed class FeedbackUploadCoordinator : IFeedbackUploadCoordinator
{
    public bool IsSending => false;

    public string StatusText => null;

    public event EventHandler<double> ProgressChanged { add { } remove { } }

    public event EventHandler<FeedbackUploadFinishedEventArgs> Finished;

    public void Start(FeedbackSubmission take, bool resend)
    {
        Finished?.Invoke(this, new FeedbackUploadFinishedEventArgs(FeedbackUploadFinish.Failure));
    }

    public void Cancel()
    {
    }
}
