namespace QuareFen.Feedback;

/// <summary>
/// Where the feedback takes and their document copies are written.
/// </summary>
public class FeedbackFolders
{
    public FeedbackFolders(string root)
    {
        Root = root;
    }

    public string Root { get; }
}
