using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.IssueReporting;
using QuareFen.Presentation.IssueReporting;

namespace MiraLor.IssueReporting;

/// <summary>
/// Collects through the real collector, first holding the collecting step when the
/// test hooks ask for slow sending.
/// </summary>
public sealed class SimulatedIssueReportCollector : IIssueReportCollector
{
    private readonly IIssueReportCollector inner;
    private readonly IIssueReportTestHooks testHooks;

    public SimulatedIssueReportCollector(IIssueReportCollector inner, IIssueReportTestHooks testHooks)
    {
        ArgumentNullException.ThrowIfNull(inner);
        ArgumentNullException.ThrowIfNull(testHooks);

        this.inner = inner;
        this.testHooks = testHooks;
    }

    public async Task<IssueReportPackage> CollectAsync(IssueReport report, IProgress<IssueReportPhaseProgress> progress, CancellationToken token)
    {
        // Slow sending holds the collecting step as well.
        if (testHooks.AreOffered && testHooks.SlowSending)
        {
            // Reporting zero progress first lets the dialog show the collecting step during the
            // wait.
            progress?.Report(new IssueReportPhaseProgress(0d, IssueReportStep.CollectingLogs));
            // Cancellation during the wait throws OperationCanceledException rather than
            // continuing to collect.
            await Task.Delay(SimulatedDelay.Phase, token).ConfigureAwait(true);
        }

        // The real collection runs after the wait, so a slow run still produces real logs.
        return await inner.CollectAsync(report, progress, token).ConfigureAwait(false);
    }
}
