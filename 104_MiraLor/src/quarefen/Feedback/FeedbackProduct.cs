namespace QuareFen.Feedback;

/// <summary>
/// The product that feedback is recorded in, by its application id.
/// </summary>
public sealed class FeedbackProduct
{
    public FeedbackProduct(string applicationId)
    {
        ApplicationId = applicationId;
    }

    public string ApplicationId { get; }
}
