using System.Threading.Tasks;
using QuareFen.IssueReporting;

namespace QuareFen.Presentation.IssueReporting;

/// <summary>
/// Test switches of the issue report dialog, offered in test builds only.
/// </summary>
public interface IIssueReportTestHooks
{
    bool AreOffered { get; }

    /// <summary>
    /// Holds each step for a while, so the progress can be seen.
    /// </summary>
    bool SlowSending { get; set; }

    /// <summary>
    /// Fails the next send or save.
    /// </summary>
    bool FailSending { get; set; }

    /// <summary>
    /// Sends even when the throttle refuses.
    /// </summary>
    bool IgnoreSendLimit { get; set; }
}

/// <summary>
/// Asks where to save a report, and shows a saved one in the file manager.
/// </summary>
public interface IIssueReportFilePicker
{
    /// <summary>
    /// The chosen path, or null when the user cancels.
    /// </summary>
    Task<string> PickFileAsync(IssueReport report, IssueReportPackage collected);

    void ShowFile(string path);
}

/// <summary>
/// What the dialog is opened with: where from, the open document (its name and a way to copy
/// it; both null without a document) and the signed-in email.
/// </summary>
public sealed class IssueReportRequest
{
    public IssueReportRequest(IssueReportEntryPoint entryPoint, string documentName, CopyIssueReportDocument copyDocument, string email)
    {
        EntryPoint = entryPoint;
        DocumentName = documentName;
        CopyDocument = copyDocument;
        Email = email;
    }

    public IssueReportEntryPoint EntryPoint { get; }

    public string DocumentName { get; }

    public CopyIssueReportDocument CopyDocument { get; }

    public string Email { get; }
}

/// <summary>
/// What the dialog reports.
/// </summary>
public enum IssueReportKind
{
    DiagnosticLogs
}

/// <summary>
/// Where the dialog stands.
/// </summary>
public enum IssueReportState
{
    Ready,
    Working,
    Sent,
    SendFailed,
    Saved,
    SaveFailed,
    Throttled
}
