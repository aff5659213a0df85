using System.IO;
using System.Diagnostics;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.Packages;

/// <summary>
/// Downloads and installs the latest evergreen WebView2 Runtime silently.
/// </summary>
internal class WebView2Installer(ILogger logger) : IWebView2Installer
{
    /// <summary>
    /// Microsoft WebView2 Evergreen Runtime download URL.
    /// </summary>
    private const string WebView2Url = "https://go.microsoft.com/fwlink/p/?LinkId=2124703";

    /// <summary>
    /// Downloads and installs the latest evergreen WebView2 Runtime silently.
    /// </summary>
    public async Task InstallWebView2()
    {
        // 1. Download the installer.
        var installerPath = await this.DownloadInstallerAsync();

        // 2. Verify the installer exists.
        if (!File.Exists(installerPath))
        {
            var errorMessage = "Error: Installer was not downloaded correctly.";
            logger.LogError(errorMessage);
            throw new InvalidOperationException(errorMessage);
        }

        // 3. Install WebView2 silently (machine-wide).
        var exitCode = this.InstallWebView2(installerPath, true);

        // 4. Verify installation result.
        if (exitCode == 0)
        {
            logger.LogInfo("WebView2 Runtime installation completed successfully.");
        }
        else
        {
            var errorMessage = $"WebView2 Runtime installation failed with exit code {exitCode}.";
            logger.LogError(errorMessage);
            this.TryCleanupInstaller(installerPath);
            throw new InvalidOperationException(errorMessage);
        }

        // 5. Clean up temporary installer.
        this.TryCleanupInstaller(installerPath);
    }

    /// <summary>
    /// Each call writes a fresh GUID-named file in the temp folder, so concurrent or repeated runs
    /// never collide with a leftover or locked installer.
    /// </summary>
    private async Task<string> DownloadInstallerAsync()
    {
        var tempPath = Path.GetTempPath();
        var installerPath = Path.Combine(tempPath, $"MicrosoftEdgeWebView2Setup_{Guid.NewGuid():N}.exe");

        logger.LogInfo("Downloading WebView2 Runtime installer...");

        using var httpClient = new HttpClient();
        // ResponseHeadersRead streams the body to disk instead of buffering the whole installer in
        // memory first.
        using var response = await httpClient.GetAsync(WebView2Url, HttpCompletionOption.ResponseHeadersRead);

        // A non-success status throws here, before any file is created, so no partial installer is
        // left behind.
        response.EnsureSuccessStatusCode();

        // FileShare.None keeps the file locked against other readers and writers until it is fully
        // written and disposed.
        using var fileStream = new FileStream(installerPath, FileMode.Create, FileAccess.Write, FileShare.None);

        await response.Content.CopyToAsync(fileStream);
        logger.LogInfo($"Installer downloaded to: {installerPath}");

        return installerPath;
    }

    private int InstallWebView2(string installerPath, bool machineWide)
    {
        // Standard silent flags:
        // /silent   = Suppress UI
        // /install  = Perform install action without needing elevation prompt interactivity
        const string arguments = "/silent /install";

        // With UseShellExecute set by machineWide, the process is started through the shell rather
        // than directly; InstallWebView2 always passes true.
        var startInfo = new ProcessStartInfo
        {
            FileName = installerPath,
            Arguments = arguments,
            UseShellExecute = machineWide,
        };

        logger.LogInfo("Installing WebView2 Runtime.");

        using var process = Process.Start(startInfo);
        if (process is null)
        {
            logger.LogError("Error: Failed to start installer process.");
            // -2 stands for "process never started" and flows into the same nonzero-exit failure
            // path as a failed install.
            return -2;
        }

        // Wait for installation to complete.
        process.WaitForExit();

        // Any nonzero exit code is treated as a failure by the caller, which then cleans up and
        // throws.
        return process.ExitCode;
    }

    /// <summary>
    /// Cleanup is best effort; a locked or missing file is logged and never fails the install.
    /// </summary>
    private void TryCleanupInstaller(string installerPath)
    {
        try
        {
            if (File.Exists(installerPath))
            {
                File.Delete(installerPath);
                logger.LogInfo($"Cleaned up installer: {installerPath}");
            }
        }
        catch (Exception ex)
        {
            logger.LogError($"Warning: Failed to remove temp installer. {ex.Message}");
        }
    }
}
