namespace QuareFen.Feedback;

/// <summary>
/// Reports how feedback recording goes.
/// </summary>
public interface IFeedbackTelemetry
{
    void RecordingFailed(string error);
}
