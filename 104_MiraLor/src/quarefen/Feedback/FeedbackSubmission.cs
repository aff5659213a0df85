using System;

namespace QuareFen.Feedback;

/// <summary>
/// A recorded take handed on for sending: its video, how long it runs, where the recorder was opened
/// from, the reply address, and the copy of the document that goes with it when one was made.
/// </summary>
public sealed class FeedbackSubmission
{
    public FeedbackSubmission(string videoPath, TimeSpan duration, string entryPoint, bool includeDocument,
        string replyToEmail, object documentSource, string documentPath)
    {
        VideoPath = videoPath;
        Duration = duration;
        EntryPoint = entryPoint;
        IncludeDocument = includeDocument;
        ReplyToEmail = replyToEmail;
        DocumentSource = documentSource;
        DocumentPath = documentPath;
    }

    public string VideoPath { get; }

    public TimeSpan Duration { get; }

    public string EntryPoint { get; }

    public bool IncludeDocument { get; }

    public string ReplyToEmail { get; }

    /// <summary>The data context of the window that was recorded; the document is copied from it.</summary>
    public object DocumentSource { get; }

    public string DocumentPath { get; }
}
