using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Win32;
using QuareFen.IssueReporting;
using QuareFen.IssueReporting.Collection;
using QuareFen.Localization.Resources;
using QuareFen.Presentation.IssueReporting;
using MiraLor.Utils;
using NativeWrappers.Shell;

namespace MiraLor.IssueReporting;

/// <summary>
/// The Windows file save and file manager reveal for diagnostic logs: the common save
/// dialog defaulted to the collected archive's own name, and a reveal that selects the
/// saved file.
/// </summary>
public sealed class WindowsIssueReportFilePicker : IIssueReportFilePicker
{
    private readonly IssueReportOrigin origin;
    private readonly TimeProvider clock;

    public WindowsIssueReportFilePicker(IssueReportOrigin origin, TimeProvider clock)
    {
        ArgumentNullException.ThrowIfNull(origin);
        ArgumentNullException.ThrowIfNull(clock);

        this.origin = origin;
        this.clock = clock;
    }

    // The user's Downloads folder, or null when it cannot be found.
    public string SentCopyFolder
    {
        // Where a sent copy is offered for saving; a null folder leaves that choice to the caller.
        get => KnownFolders.TryGetPath(KnownFolder.Downloads, out var path) ? path : null;
    }

    public Task<string> PickFileAsync(IssueReport report, IssueReportPackage collected)
    {
        var dialog = new SaveFileDialog
        {
            FileName = collected?.Name ?? IssueReportName.For(report, origin, clock.GetUtcNow()),
            DefaultExt = ".zip",
            Filter = $"{SharedStrings.IssueReportZipFileType}|*.zip",
        };

        // ShowDialog returns a nullable bool; a cancel or a closed dialog both give null.
        return Task.FromResult(dialog.ShowDialog() == true ? dialog.FileName : null);
    }

    public void ShowFile(string path)
    {
        try
        {
            ShowSelectedInExplorer.FileOrFolder(path, isFolder: false);
        }
        catch (Exception ex) when (ex is COMException or System.IO.IOException)
        {
            // The archive is still on disk; revealing it is a convenience, not the save.
        }
    }
}
