using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Feedback;

/// <summary>
/// The document that goes with a feedback take or an issue report.
/// </summary>
public interface IFeedbackAttachmentProvider
{
    bool HasDocument { get; }

    string DocumentName { get; }

    /// <summary>Copies the document into <paramref name="targetFolder"/>; the copy's path, or null.</summary>
    Task<string> CreateCopyAsync(string targetFolder, IProgress<string> progress, CancellationToken token);

    void UseDocumentFrom(object windowDataContext);
}
