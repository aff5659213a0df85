namespace QuareFen.Feedback;

/// <summary>
/// Testing aids the recorder window sets: sending made slow or made to fail.
/// </summary>
public static class FeedbackTestHooks
{
    public static bool SlowSending { get; set; }

    public static bool FailSending { get; set; }
}
