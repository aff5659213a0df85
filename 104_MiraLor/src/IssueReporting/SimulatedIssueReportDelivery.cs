/*
 * Wraps the real uploader and writer, letting test hooks delay or fail a send or save before it
 * reaches them. Both entry points share the same path: they log the hooks, consult
 * ShouldFailAsync, then either return a failure result or delegate and log the outcome. When hooks
 * are not offered, calls pass straight through with only the outcome logged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.IssueReporting;
using QuareFen.Presentation.IssueReporting;

namespace MiraLor.IssueReporting;

/// <summary>
/// Passes sends and saves through to the real uploader and writer; when the test hooks
/// are offered, it can slow them down or fail them. A failure is one-shot
/// (<see cref="IIssueReportTestHooks.FailSending"/> clears itself), so a retry succeeds.
/// </summary>
public sealed class SimulatedIssueReportDelivery : IIssueReportUploader, IIssueReportWriter
{
    private readonly IIssueReportUploader uploader;
    private readonly IIssueReportWriter writer;
    private readonly IIssueReportTestHooks testHooks;
    private readonly ILogger logger;

    public SimulatedIssueReportDelivery(IIssueReportUploader uploader, IIssueReportWriter writer, IIssueReportTestHooks testHooks, ILogger logger)
    {
        ArgumentNullException.ThrowIfNull(uploader);
        ArgumentNullException.ThrowIfNull(writer);
        ArgumentNullException.ThrowIfNull(testHooks);
        ArgumentNullException.ThrowIfNull(logger);

        this.uploader = uploader;
        this.writer = writer;
        this.testHooks = testHooks;
        this.logger = logger;
    }

    public async Task<IssueReportResult> UploadAsync(IssueReportPackage package, IssueReport report, IProgress<IssueReportPhaseProgress> progress, CancellationToken token)
    {
        LogTestHooks("Sending", package);
        // A cancelled token during the simulated delay throws out of this method instead of
        // returning a result.
        if (await ShouldFailAsync(progress, token).ConfigureAwait(false))
        {
            // A simulated failure never touches the real uploader, and its outcome is not logged.
            return IssueReportResult.Failure();
        }

        var result = await uploader.UploadAsync(package, report, progress, token).ConfigureAwait(false);
        logger.LogInfo($"Sending {package.ReferenceId} ended with {result.Outcome}.");
        return result;
    }

    public async Task<IssueReportResult> WriteAsync(IssueReportPackage package, string destination, IProgress<IssueReportPhaseProgress> progress, CancellationToken token)
    {
        LogTestHooks("Saving", package);
        // Shares the same hook state as sending, so a pending failure hits whichever of send or
        // save comes first.
        if (await ShouldFailAsync(progress, token).ConfigureAwait(false))
        {
            return IssueReportResult.Failure();
        }

        var result = await writer.WriteAsync(package, destination, progress, token).ConfigureAwait(false);
        logger.LogInfo($"Saving {package.ReferenceId} ended with {result.Outcome}.");
        return result;
    }

    private void LogTestHooks(string action, IssueReportPackage package)
    {
        if (testHooks.AreOffered)
        {
            // Records the hook settings in effect before this send or save consumes the failure
            // flag.
            logger.LogInfo($"{action} {package.ReferenceId}: test hooks slow={testHooks.SlowSending}, fail={testHooks.FailSending}, ignore-send-limit={testHooks.IgnoreSendLimit}.");
        }
    }

    /// <summary>
    /// Checks run in order: offered, then slow, then fail. With both slow and fail set, the call
    /// waits four seconds, reports progress at zero, then fails and clears the flag.
    /// </summary>
    private async Task<bool> ShouldFailAsync(IProgress<IssueReportPhaseProgress> progress, CancellationToken token)
    {
        if (!testHooks.AreOffered)
        {
            return false;
        }

        // Slow sending holds each send and save before it starts.
        if (testHooks.SlowSending)
        {
            progress?.Report(new IssueReportPhaseProgress(0d, IssueReportStep.Sending));
            // Unlike the collector's delay, this resumes off the captured context.
            await Task.Delay(SimulatedDelay.Phase, token).ConfigureAwait(false);
        }

        // A slow-only setting delays the call and then lets it proceed for real.
        if (!testHooks.FailSending)
        {
            return false;
        }

        // One-shot: clear the flag so a retry goes through for real.
        testHooks.FailSending = false;
        return true;
    }
}
