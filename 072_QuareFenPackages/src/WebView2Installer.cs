using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Packages
{
    /// <summary>
    /// Downloads the WebView2 bootstrapper to the temp folder, runs it silently and deletes it
    /// after the install, whether it succeeded or failed.
    /// </summary>
    class WebView2Installer : IWebView2Installer
    {
        readonly ILogger logger;

        const string WebView2Url =
            "https://go.microsoft.com/fwlink/p/?LinkId=2124703";

        public WebView2Installer(ILogger logger)
        {
            this.logger = logger;
        }
        /// <summary>
        /// Downloads and installs the Microsoft WebView2 Runtime.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Thrown if the installer file is not found after download or if the installation fails.
        /// </exception>
        /// <exception cref="HttpRequestException">
        /// Thrown if there's an error during the HTTP download (e.g., <c>HttpResponseMessage.EnsureSuccessStatusCode</c>).
        /// </exception>
        public async Task InstallWebView2()
        {
            // HTTP errors from the download propagate to the caller without being logged here.
            string installerPath = await DownloadInstallerAsync();

            // Guards against a download that returned a path but left no file behind.
            if (!File.Exists(installerPath))
            {
                string errorMsg = "Error: Installer was not downloaded correctly.";
                logger.LogError(errorMsg);
                throw new InvalidOperationException(errorMsg);
            }

            // Always installs machine-wide, which makes the process start through the shell.
            int exitCode = InstallWebView2(installerPath, machineWide: true);

            if (exitCode == 0)
            {
                logger.LogInfo("WebView2 Runtime installation completed successfully.");
            }
            else
            {
                // The downloaded file is removed before throwing, so a failed install leaves
                // nothing in the temp folder.
                string errorMsg = $"WebView2 Runtime installation failed with exit code {exitCode}.";
                logger.LogError(errorMsg);
                TryCleanupInstaller(installerPath);
                throw new InvalidOperationException(errorMsg);
            }

            TryCleanupInstaller(installerPath);
        }

        /// <summary>
        /// Downloads the WebView2 Runtime installer to a temporary file and returns the file path.
        /// </summary>
        /// <returns>The path to the temporary installer file.</returns>
        /// <exception cref="HttpRequestException">
        /// Thrown if there's an error during the HTTP download (e.g., <c>HttpResponseMessage.EnsureSuccessStatusCode</c>).
        /// </exception>
        private async Task<string> DownloadInstallerAsync()
        {
            string tempFolder = Path.GetTempPath();
            // A new GUID in each name keeps parallel or repeated downloads from colliding, for
            // example "MicrosoftEdgeWebView2Setup_3f2a…exe".
            string tempFileName = $"MicrosoftEdgeWebView2Setup_{Guid.NewGuid():N}.exe";
            string tempFilePath = Path.Combine(tempFolder, tempFileName);

            logger.LogInfo("Downloading WebView2 Runtime installer...");

            using (var client = new System.Net.Http.HttpClient())
            {
                // ResponseHeadersRead streams the body straight to disk instead of buffering the
                // whole installer in memory.
                using var response = await client.GetAsync(WebView2Url, System.Net.Http.HttpCompletionOption.ResponseHeadersRead);
                response.EnsureSuccessStatusCode();

                // FileMode.Create overwrites a file of the same name, and FileShare.None blocks
                // other access while it is written.
                using var fs = new FileStream(tempFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
                await response.Content.CopyToAsync(fs);
            }

            logger.LogInfo($"Installer downloaded to: {tempFilePath}");
            return tempFilePath;
        }

        /// <summary>
        /// Launches the downloaded WebView2 Runtime installer in silent mode.
        /// </summary>
        /// <param name="installerPath">The path to the downloaded WebView2 installer executable.</param>
        /// <param name="machineWide"><c>true</c> if installing for all users (machine-wide), <c>false</c> if installing just for the current user.</param>
        /// <returns>The exit code <c>(0 == success)</c>.</returns>
        private int InstallWebView2(string installerPath, bool machineWide)
        {
            // Silent installation args.
            string args = "/silent /install";

            var startInfo = new ProcessStartInfo
            {
                FileName = installerPath,
                Arguments = args,
                UseShellExecute = machineWide
            };

            logger.LogInfo("Installing WebView2 Runtime.");

            // Process.Start can return null when the shell reuses an existing process instead of
            // starting a new one.
            using var process = Process.Start(startInfo);
            if (process == null)
            {
                logger.LogError("Error: Failed to start installer process.");
                // -2 stands for "not started" and is kept apart from exit code 0, which means
                // success.
                return -2;
            }

            // Blocks the calling thread until the installer finishes, because its exit code
            // decides success.
            process.WaitForExit();
            return process.ExitCode;
        }

        /// <summary>
        /// Attempts to clean up (delete) the downloaded installer file.
        /// If deletion fails, a warning is logged and the method continues.
        /// </summary>
        /// <param name="installerPath">The path to the installer file that should be removed.</param>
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
                // A cleanup failure is only logged so that a successful install is not reported as
                // failed.
                logger.LogError($"Warning: Failed to remove temp installer. {ex.Message}");
            }
        }
    }
}
