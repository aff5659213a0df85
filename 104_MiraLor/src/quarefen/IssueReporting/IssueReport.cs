using System;
using QuareFen.IssueReporting.Collection;

namespace QuareFen.IssueReporting;

/// <summary>
/// Makes a copy of the open document in the given folder and returns the copy's path, or null
/// when there is nothing to copy.
/// </summary>
public delegate System.Threading.Tasks.Task<string> CopyIssueReportDocument(string folder, System.Threading.CancellationToken token);

/// <summary>
/// One report the user asks for: where the dialog was opened, the signed-in email (null when
/// signed out) and, when the user includes it, the document to copy into the report.
/// </summary>
public sealed class IssueReport
{
    public IssueReport(IssueReportEntryPoint entryPoint, string email, CopyIssueReportDocument copyDocument)
    {
        EntryPoint = entryPoint;
        Email = email;
        CopyDocument = copyDocument;
        // Short enough to read out to support, and names the archive and the upload alike.
        ReferenceId = Guid.NewGuid().ToString("N").Substring(0, 12);
    }

    public IssueReportEntryPoint EntryPoint { get; }

    public string Email { get; }

    /// <summary>
    /// Null when the report goes without the document.
    /// </summary>
    public CopyIssueReportDocument CopyDocument { get; }

    public string ReferenceId { get; }
}

/// <summary>
/// The step a report is on.
/// </summary>
public enum IssueReportStep
{
    CollectingLogs,
    CollectingDeviceInfo,
    Sending
}

/// <summary>
/// How far a step has come, from 0 to 1.
/// </summary>
public readonly struct IssueReportPhaseProgress
{
    public IssueReportPhaseProgress(double fraction, IssueReportStep step)
    {
        Fraction = fraction;
        Step = step;
    }

    public double Fraction { get; }

    public IssueReportStep Step { get; }
}

public enum IssueReportOutcome
{
    Succeeded,
    Failed
}

/// <summary>
/// How sending or saving a report ended.
/// </summary>
public sealed class IssueReportResult
{
    private IssueReportResult(IssueReportOutcome outcome)
    {
        Outcome = outcome;
    }

    public IssueReportOutcome Outcome { get; }

    public bool Succeeded => Outcome == IssueReportOutcome.Succeeded;

    public static IssueReportResult Success() => new IssueReportResult(IssueReportOutcome.Succeeded);

    public static IssueReportResult Failure() => new IssueReportResult(IssueReportOutcome.Failed);
}

/// <summary>
/// The collected archive of one report. Disposing it deletes the archive.
/// </summary>
public sealed class IssueReportPackage : IDisposable
{
    public IssueReportPackage(string referenceId, string path)
    {
        ReferenceId = referenceId;
        Path = path;
    }

    public string ReferenceId { get; }

    public string Path { get; }

    /// <summary>
    /// The archive's file name, which a save offers by default.
    /// </summary>
    public string Name => System.IO.Path.GetFileName(Path);

    public void Dispose()
    {
        try
        {
            System.IO.File.Delete(Path);
        }
        catch (Exception ex) when (ex is System.IO.IOException or UnauthorizedAccessException)
        {
            // A temporary file; the system's temp cleanup takes it later.
        }
    }
}

/// <summary>
/// The archive name of a report: product, time (UTC) and reference, e.g.
/// <c>Spreadsheets-20260101-120000-0123456789ab.zip</c>.
/// </summary>
public static class IssueReportName
{
    public static string For(IssueReport report, IssueReportOrigin origin, DateTimeOffset now)
    {
        var product = origin.ProductName ?? origin.ApplicationName ?? "Report";
        foreach (var invalid in System.IO.Path.GetInvalidFileNameChars())
        {
            product = product.Replace(invalid, '_');
        }

        return $"{product.Replace(' ', '_')}-{now.UtcDateTime:yyyyMMdd-HHmmss}-{report.ReferenceId}.zip";
    }
}
