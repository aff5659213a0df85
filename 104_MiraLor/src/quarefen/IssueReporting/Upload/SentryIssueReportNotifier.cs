using QuareFen.IssueReporting.Collection;
using Sentry;

namespace QuareFen.IssueReporting.Upload;

/// <summary>
/// Records how sending a report ended as a Sentry message tagged with the report's reference and
/// device, so that a report and the device's crash events can be found together. Without an
/// initialised Sentry client the message goes nowhere.
/// </summary>
public sealed class SentryIssueReportNotifier : IIssueReportNotifier
{
    public void Notify(IssueReportOrigin origin, IssueReportPackage package, IssueReportResult result)
    {
        SentrySdk.CaptureMessage(
            $"Issue report {package.ReferenceId}: {result.Outcome}",
            scope =>
            {
                scope.SetTag("issue_report", package.ReferenceId);
                scope.SetTag("device_id", origin.DeviceId ?? string.Empty);
                scope.SetTag("deployment", origin.DeploymentType ?? string.Empty);
            },
            result.Succeeded ? SentryLevel.Info : SentryLevel.Warning);
    }
}
