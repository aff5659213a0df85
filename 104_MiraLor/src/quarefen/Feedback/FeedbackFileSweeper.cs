using System;
using System.IO;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Feedback;

/// <summary>
/// Deletes the feedback files under the feedback root that are older than the kept span, and the
/// folders that are left empty, so recordings that were never sent do not pile up.
/// </summary>
public class FeedbackFileSweeper
{
    private readonly string root;
    private readonly TimeSpan keptSpan;
    private readonly ILogger logger;

    public FeedbackFileSweeper(string root, TimeSpan keptSpan, ILogger logger)
    {
        this.root = root;
        this.keptSpan = keptSpan;
        this.logger = logger;
    }

    /// <summary>
    /// Runs the sweep on a pool thread; a file that cannot be deleted is logged and kept.
    /// </summary>
    public Task SweepInBackground() => Task.Run(() => Sweep(DateTime.UtcNow - keptSpan));

    internal void Sweep(DateTime olderThanUtc)
    {
        if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
        {
            return;
        }

        SweepFolder(new DirectoryInfo(root), olderThanUtc);
    }

    private void SweepFolder(DirectoryInfo folder, DateTime olderThanUtc)
    {
        foreach (DirectoryInfo subFolder in folder.GetDirectories())
        {
            SweepFolder(subFolder, olderThanUtc);

            try
            {
                if (subFolder.GetFileSystemInfos().Length == 0)
                {
                    subFolder.Delete();
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                logger?.LogWarn($"Could not delete the feedback folder '{subFolder.FullName}'.", e);
            }
        }

        foreach (FileInfo file in folder.GetFiles())
        {
            if (file.LastWriteTimeUtc >= olderThanUtc)
            {
                continue;
            }

            try
            {
                file.Delete();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                logger?.LogWarn($"Could not delete the feedback file '{file.FullName}'.", e);
            }
        }
    }
}
