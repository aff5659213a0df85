// Stand-in for the upload of issue reports to the maker's cloud storage bucket, which cannot be had: a stand-in inside
// the library because it fills the suite's own IIssueReportUploader. It asks the upload authorization for an access
// token; the service account behind it is not shipped (ServiceAccountUploadAuthorization has none), so no report is
// uploaded: the send ends as failed, the crash reporter is told so, and the dialog offers to save the report to a file.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.IssueReporting.Collection;

namespace QuareFen.IssueReporting.Upload;

/// <summary>
/// Gives the access token that an upload is made with; null when there is none.
/// </summary>
public interface IIssueReportUploadAuthorization
{
    Task<string> GetAccessTokenAsync(CancellationToken token);
}

/// <summary>
/// Tells the crash reporter how sending a report ended.
/// </summary>
public interface IIssueReportNotifier
{
    void Notify(IssueReportOrigin origin, IssueReportPackage package, IssueReportResult result);
}

/// <summary>
/// Stand-in: the service account's key is not shipped, so there is no access token.
/// </summary>
public sealed class ServiceAccountUploadAuthorization : IIssueReportUploadAuthorization
{
    public Task<string> GetAccessTokenAsync(CancellationToken token) => Task.FromResult<string>(null);
}

public sealed class GoogleCloudStorageUploader : IIssueReportUploader
{
    private readonly HttpClient httpClient;
    private readonly IIssueReportUploadAuthorization authorization;
    private readonly IIssueReportNotifier notifier;
    private readonly IssueReportOrigin origin;
    private readonly TimeProvider clock;
    private readonly ILogger logger;

    public GoogleCloudStorageUploader(HttpClient httpClient, IIssueReportUploadAuthorization authorization, IIssueReportNotifier notifier,
        IssueReportOrigin origin, TimeProvider clock, ILogger logger)
    {
        this.httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        this.authorization = authorization ?? throw new ArgumentNullException(nameof(authorization));
        this.notifier = notifier ?? throw new ArgumentNullException(nameof(notifier));
        this.origin = origin ?? throw new ArgumentNullException(nameof(origin));
        this.clock = clock ?? throw new ArgumentNullException(nameof(clock));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task<IssueReportResult> UploadAsync(IssueReportPackage package, IssueReport report, IProgress<IssueReportPhaseProgress> progress, CancellationToken token)
    {
        progress?.Report(new IssueReportPhaseProgress(0d, IssueReportStep.Sending));
        var accessToken = await authorization.GetAccessTokenAsync(token).ConfigureAwait(false);
        if (string.IsNullOrEmpty(accessToken))
        {
            logger.LogWarn($"Issue report {package.ReferenceId} was not sent at {clock.GetUtcNow():O}: there is no upload access token.");
        }

        // The storage bucket is not reached in any case (see the top of this file).
        var result = IssueReportResult.Failure();
        notifier.Notify(origin, package, result);
        return result;
    }
}
