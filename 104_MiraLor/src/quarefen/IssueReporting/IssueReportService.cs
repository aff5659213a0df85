using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.IssueReporting;

/// <summary>
/// The share of the whole progress bar that collecting and delivering (sending or saving) take.
/// </summary>
public sealed class IssueReportProgressWeights
{
    /// <summary>
    /// Collecting reads every log and is the longer part.
    /// </summary>
    public static readonly IssueReportProgressWeights Default = new IssueReportProgressWeights(0.6, 0.4);

    public IssueReportProgressWeights(double collecting, double delivering)
    {
        var total = collecting + delivering;
        if (collecting < 0 || delivering < 0 || total <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(collecting), "The weights must be positive.");
        }

        Collecting = collecting / total;
        Delivering = delivering / total;
    }

    public double Collecting { get; }

    public double Delivering { get; }
}

/// <summary>
/// Collects a report, then sends it through the uploader or saves it through the writer. Each
/// phase reports its own 0..1 progress; this maps them onto one 0..1 bar by the weights.
/// </summary>
public sealed class IssueReportService : IIssueReportService
{
    private readonly IIssueReportCollector collector;
    private readonly IIssueReportUploader uploader;
    private readonly IIssueReportWriter writer;
    private readonly IssueReportProgressWeights weights;

    public IssueReportService(IIssueReportCollector collector, IIssueReportUploader uploader, IIssueReportWriter writer, IssueReportProgressWeights weights)
    {
        this.collector = collector ?? throw new ArgumentNullException(nameof(collector));
        this.uploader = uploader ?? throw new ArgumentNullException(nameof(uploader));
        this.writer = writer ?? throw new ArgumentNullException(nameof(writer));
        this.weights = weights ?? IssueReportProgressWeights.Default;
    }

    public Task<IssueReportPackage> CollectAsync(IssueReport report, IProgress<IssueReportPhaseProgress> progress, CancellationToken token)
    {
        return collector.CollectAsync(report, Scaled(progress, 0, weights.Collecting), token);
    }

    public Task<IssueReportResult> SendAsync(IssueReportPackage package, IssueReport report, IProgress<IssueReportPhaseProgress> progress, CancellationToken token)
    {
        return uploader.UploadAsync(package, report, Scaled(progress, weights.Collecting, weights.Delivering), token);
    }

    public Task<IssueReportResult> SaveAsync(IssueReportPackage package, string destination, IProgress<IssueReportPhaseProgress> progress, CancellationToken token)
    {
        return writer.WriteAsync(package, destination, Scaled(progress, weights.Collecting, weights.Delivering), token);
    }

    private static IProgress<IssueReportPhaseProgress> Scaled(IProgress<IssueReportPhaseProgress> progress, double start, double share)
    {
        return progress is null ? null : new ScaledProgress(progress, start, share);
    }

    private sealed class ScaledProgress : IProgress<IssueReportPhaseProgress>
    {
        private readonly IProgress<IssueReportPhaseProgress> whole;
        private readonly double start;
        private readonly double share;

        public ScaledProgress(IProgress<IssueReportPhaseProgress> whole, double start, double share)
        {
            this.whole = whole;
            this.start = start;
            this.share = share;
        }

        public void Report(IssueReportPhaseProgress value)
        {
            var fraction = Math.Max(0d, Math.Min(1d, value.Fraction));
            whole.Report(new IssueReportPhaseProgress(start + fraction * share, value.Step));
        }
    }
}
