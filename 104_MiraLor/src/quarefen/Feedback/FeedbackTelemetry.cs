using QuareFen.Logging;

namespace QuareFen.Feedback;

/// <summary>
/// Writes the feedback recorder's failures to the log.
/// </summary>
public class FeedbackTelemetry : IFeedbackTelemetry
{
    public void RecordingFailed(string error)
    {
        Log.WriteError(nameof(FeedbackTelemetry), "Recording failed: " + error, null);
    }
}
