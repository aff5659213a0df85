using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Feedback;

/// <summary>
/// Copies the recorded window's document, through its attachment provider, into the take's folder.
/// </summary>
public class FeedbackSubmissionService : IFeedbackSubmissionService
{
    private readonly IFeedbackAttachmentProvider attachment;

    public FeedbackSubmissionService(IFeedbackAttachmentProvider attachment)
    {
        this.attachment = attachment ?? throw new ArgumentNullException(nameof(attachment));
    }

    public bool CanIncludeDocument => attachment.HasDocument;

    public void UseDocumentFrom(object documentSource)
    {
        attachment.UseDocumentFrom(documentSource);
    }

    public Task<string> CreateDocumentCopyAsync(string videoPath, CancellationToken cancellationToken)
    {
        return attachment.CreateCopyAsync(Path.GetDirectoryName(videoPath), null, cancellationToken);
    }
}
