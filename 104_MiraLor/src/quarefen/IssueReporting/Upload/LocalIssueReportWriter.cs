using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.IssueReporting.Upload;

/// <summary>
/// Saves a collected report to the file the user picked, replacing a file of that name.
/// </summary>
public sealed class LocalIssueReportWriter : IIssueReportWriter
{
    private readonly ILogger logger;

    public LocalIssueReportWriter(ILogger logger)
    {
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public Task<IssueReportResult> WriteAsync(IssueReportPackage package, string destination, IProgress<IssueReportPhaseProgress> progress, CancellationToken token)
    {
        if (package is null)
        {
            throw new ArgumentNullException(nameof(package));
        }

        return Task.Run(() =>
        {
            progress?.Report(new IssueReportPhaseProgress(0d, IssueReportStep.Sending));
            try
            {
                File.Copy(package.Path, destination, overwrite: true);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
            {
                logger.LogError($"Issue report {package.ReferenceId} could not be saved to {destination}.", ex);
                return IssueReportResult.Failure();
            }

            progress?.Report(new IssueReportPhaseProgress(1d, IssueReportStep.Sending));
            logger.LogInfo($"Issue report {package.ReferenceId} saved to {destination}.");
            return IssueReportResult.Success();
        }, token);
    }
}
