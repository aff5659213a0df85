using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.IssueReporting.Collection;

/// <summary>
/// Collects a report into one zip archive in the temp folder: every file of the log folders
/// (under the folder's name), a <c>report.txt</c> with who sends it and the device, and the
/// document when the report includes it.
/// </summary>
public sealed class IssueReportCollector : IIssueReportCollector
{
    internal const string DeviceInfoEntryName = "report.txt";
    internal const string DocumentFolderName = "Document";

    private readonly IIssueReportLogSources logSources;
    private readonly IssueReportOrigin origin;
    private readonly TimeProvider clock;
    private readonly ILogger logger;

    public IssueReportCollector(IIssueReportLogSources logSources, IssueReportOrigin origin, TimeProvider clock, ILogger logger)
    {
        this.logSources = logSources ?? throw new ArgumentNullException(nameof(logSources));
        this.origin = origin ?? throw new ArgumentNullException(nameof(origin));
        this.clock = clock ?? throw new ArgumentNullException(nameof(clock));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Where the archives are built; each report has a folder of its own.
    /// </summary>
    public static string WorkFolder => Path.Combine(Path.GetTempPath(), "IssueReports");

    public Task<IssueReportPackage> CollectAsync(IssueReport report, IProgress<IssueReportPhaseProgress> progress, CancellationToken token)
    {
        if (report is null)
        {
            throw new ArgumentNullException(nameof(report));
        }

        return Task.Run(() => CollectInto(report, progress, token), token);
    }

    private async Task<IssueReportPackage> CollectInto(IssueReport report, IProgress<IssueReportPhaseProgress> progress, CancellationToken token)
    {
        var now = clock.GetUtcNow();
        var folder = Path.Combine(WorkFolder, report.ReferenceId);
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, IssueReportName.For(report, origin, now));

        try
        {
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                var files = LogFiles().ToList();
                for (var i = 0; i < files.Count; i++)
                {
                    token.ThrowIfCancellationRequested();
                    progress?.Report(new IssueReportPhaseProgress((double)i / files.Count * 0.8, IssueReportStep.CollectingLogs));
                    AddFile(archive, files[i].Path, files[i].EntryName);
                }

                progress?.Report(new IssueReportPhaseProgress(0.8, IssueReportStep.CollectingDeviceInfo));
                AddText(archive, DeviceInfoEntryName, DeviceInfo(report, now));

                if (report.CopyDocument is not null)
                {
                    var copy = await report.CopyDocument(folder, token).ConfigureAwait(false);
                    if (copy is not null && File.Exists(copy))
                    {
                        AddFile(archive, copy, DocumentFolderName + "/" + Path.GetFileName(copy));
                        TryDelete(copy);
                    }
                }
            }

            progress?.Report(new IssueReportPhaseProgress(1d, IssueReportStep.CollectingDeviceInfo));
            logger.LogInfo($"Issue report {report.ReferenceId} collected into {path}.");
            return new IssueReportPackage(report.ReferenceId, path);
        }
        catch
        {
            // A cancelled or failed collection leaves no half-written archive behind.
            TryDelete(path);
            throw;
        }
    }

    private IEnumerable<(string Path, string EntryName)> LogFiles()
    {
        foreach (var source in logSources.Enumerate())
        {
            if (string.IsNullOrEmpty(source.Path) || !Directory.Exists(source.Path))
            {
                continue;
            }

            var root = source.Path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (var file in Directory.EnumerateFiles(source.Path, "*", SearchOption.AllDirectories))
            {
                var relative = file.Substring(root.Length);
                yield return (file, Path.Combine(source.Name, relative).Replace('\\', '/'));
            }
        }
    }

    private void AddFile(ZipArchive archive, string file, string entryName)
    {
        try
        {
            // Logs are open for writing while the application runs.
            using var input = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            using var output = archive.CreateEntry(entryName, CompressionLevel.Optimal).Open();
            input.CopyTo(output);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // One unreadable file does not stop the report.
            logger.LogWarn($"Issue report: {file} could not be read.", ex);
        }
    }

    private static void AddText(ZipArchive archive, string entryName, string text)
    {
        using var writer = new StreamWriter(archive.CreateEntry(entryName).Open(), new UTF8Encoding(false));
        writer.Write(text);
    }

    private string DeviceInfo(IssueReport report, DateTimeOffset now)
    {
        var text = new StringBuilder();
        text.AppendLine($"Reference: {report.ReferenceId}");
        text.AppendLine($"Created (UTC): {now.UtcDateTime:O}");
        text.AppendLine($"Opened from: {report.EntryPoint}");
        text.AppendLine($"Email: {report.Email ?? "(signed out)"}");
        text.AppendLine($"Application: {origin.ApplicationName}");
        text.AppendLine($"Product: {origin.ProductName}");
        text.AppendLine($"Version: {origin.Version}");
        text.AppendLine($"Deployment: {origin.DeploymentType}");
        text.AppendLine($"Device: {origin.DeviceId}");
        text.AppendLine($"Operating system: {Environment.OSVersion} ({(Environment.Is64BitOperatingSystem ? "64" : "32")}-bit)");
        text.AppendLine($"Process: {(Environment.Is64BitProcess ? "64" : "32")}-bit, CLR {Environment.Version}");
        text.AppendLine($"Processors: {Environment.ProcessorCount}");
        text.AppendLine($"Culture: {System.Globalization.CultureInfo.CurrentUICulture.Name}");
        return text.ToString();
    }

    private static void TryDelete(string path)
    {
        try
        {
            File.Delete(path);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
        }
    }
}
