using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Feedback;

/// <summary>
/// Prepares what goes with a take: the copy of the recorded window's document.
/// </summary>
public interface IFeedbackSubmissionService
{
    /// <summary>True when the window in use has a document that can be copied.</summary>
    bool CanIncludeDocument { get; }

    /// <summary>Takes the document from the recorded window's data context.</summary>
    void UseDocumentFrom(object documentSource);

    /// <summary>Copies the document beside the take's video; the copy's path, or null when there is none.</summary>
    Task<string> CreateDocumentCopyAsync(string videoPath, CancellationToken cancellationToken);
}
