using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.IssueReporting;

/// <summary>
/// Collects a report's logs, device information and document into one archive.
/// </summary>
public interface IIssueReportCollector
{
    Task<IssueReportPackage> CollectAsync(IssueReport report, IProgress<IssueReportPhaseProgress> progress, CancellationToken token);
}

/// <summary>
/// Sends a collected report.
/// </summary>
public interface IIssueReportUploader
{
    Task<IssueReportResult> UploadAsync(IssueReportPackage package, IssueReport report, IProgress<IssueReportPhaseProgress> progress, CancellationToken token);
}

/// <summary>
/// Saves a collected report to a file the user picked.
/// </summary>
public interface IIssueReportWriter
{
    Task<IssueReportResult> WriteAsync(IssueReportPackage package, string destination, IProgress<IssueReportPhaseProgress> progress, CancellationToken token);
}

/// <summary>
/// Limits how often a report may be sent.
/// </summary>
public interface IIssueReportThrottle
{
    bool AllowsSending { get; }

    void RecordSent();
}

/// <summary>
/// Collects a report and sends or saves it, reporting the progress of the whole.
/// </summary>
public interface IIssueReportService
{
    Task<IssueReportPackage> CollectAsync(IssueReport report, IProgress<IssueReportPhaseProgress> progress, CancellationToken token);

    Task<IssueReportResult> SendAsync(IssueReportPackage package, IssueReport report, IProgress<IssueReportPhaseProgress> progress, CancellationToken token);

    Task<IssueReportResult> SaveAsync(IssueReportPackage package, string destination, IProgress<IssueReportPhaseProgress> progress, CancellationToken token);
}
