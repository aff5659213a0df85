namespace QuareFen.Feedback;

/// <summary>
/// Sends the recorded feedback packages in the background.
/// </summary>
public interface IFeedbackUploadCoordinator
{
    /// <summary>True while a feedback package is on its way.</summary>
    bool IsSending { get; }
}
