// Stand-in for the feedback upload coordinator. The feedback server that takes the recorded packages cannot be had,
// and no file in the build hands the coordinator a package, so it has nothing to send: it is never sending, reports
// no progress, and a cancel has nothing to stop. The program's windows ask for it (EldaNix) and read IsSending.
using System;

namespace QuareFen.Feedback;

public sealed class FeedbackUploadCoordinator : IFeedbackUploadCoordinator
{
    public bool IsSending => false;

    public string StatusText => null;

    public event EventHandler<double> ProgressChanged { add { } remove { } }

    public event EventHandler<FeedbackUploadFinishedEventArgs> Finished { add { } remove { } }

    public void Cancel()
    {
    }
}
