using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using MiraLor.AutoUpdate;
using NetSparkle;
using OfficeSuite.Settings;
using QuareFen.Logging;
using QuareFen.Utils;

namespace AutoUpdate
{
    /// <summary>
    /// The update engine behind <see cref="AutoUpdateController"/>. Once started it reads the update
    /// feed at once and then once a day: an RSS appcast whose items each carry an enclosure with the
    /// installer's url and its version (the sparkle:version attribute). The newest item above the
    /// running version, unless the user skipped that version, has its installer downloaded and is
    /// then announced through UpdateFound. RunInstaller starts the downloaded installer. Its state
    /// (skipped, downloaded and pending versions, last check) lives in the shared IAutoUpdateSettings.
    /// </summary>
    public class AutoUpdateService
    {
        private const string TAG = "AutoUpdateService";
        private static readonly XNamespace SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";
        private static readonly TimeSpan CheckInterval = TimeSpan.FromDays(1);

        private readonly string updatesUrl;
        private readonly ISharedSettingsRepository settingsRepository;
        private Timer checkTimer;
        private int checking;

        public AutoUpdateService(string updatesUrl, ISharedSettingsRepository settingsRepository)
        {
            this.updatesUrl = updatesUrl;
            this.settingsRepository = settingsRepository;
        }

        public event UpdateFoundDelegate UpdateFound;

        public event EventHandler<CheckForUpdateExecutedEventArgs> CheckForUpdateExecuted;

        /// <summary>
        /// Whether the installer that RunInstaller starts restarts the updater when it ends.
        /// </summary>
        public bool RelaunchAfterUpdate { get; set; }

        /// <summary>
        /// Whether RunInstaller installs without the installer's own UI.
        /// </summary>
        public bool SilentUpdate { get; set; }

        /// <summary>
        /// The version of the update found last; null until one is found.
        /// </summary>
        public string UpdateVersion { get; private set; }

        /// <summary>
        /// Windows Installer packages install without UI (msiexec /qn); other installers only with
        /// their own.
        /// </summary>
        public bool SilentInstallSupported => string.Equals(Path.GetExtension(InstallerPath), ".msi", StringComparison.OrdinalIgnoreCase);

        private string InstallerPath { get; set; }

        /// <summary>
        /// False when the settings turn update checks off or the service already runs.
        /// </summary>
        public bool StartService()
        {
            if (checkTimer != null || !settingsRepository.Read<IAutoUpdateSettings>().CheckForUpdate)
            {
                return false;
            }

            checkTimer = new Timer(_ => Task.Run(CheckForUpdates), null, TimeSpan.Zero, CheckInterval);
            return true;
        }

        public void StopService()
        {
            checkTimer?.Dispose();
            checkTimer = null;
        }

        /// <summary>
        /// The found version is not offered again; a newer one is.
        /// </summary>
        public void SkipThisUpdate()
        {
            string version = UpdateVersion;
            settingsRepository.Write((IAutoUpdateSettings settings) => settings.SkipThisVersion = version);
            Log.WriteRelease(TAG, $"Update {version} skipped.");
        }

        public void RunInstaller()
        {
            if (InstallerPath == null)
            {
                Log.WriteRelease(TAG, "No downloaded update to install.");
                return;
            }

            bool msi = SilentInstallSupported;
            string installer = msi ? "msiexec.exe" : InstallerPath;
            string arguments = msi ? $"/i \"{InstallerPath}\"{(SilentUpdate ? " /qn" : string.Empty)}" : string.Empty;
            Log.WriteRelease(TAG, $"Running installer {installer} {arguments}");

            if (RelaunchAfterUpdate)
            {
                // A script runs the installer and then starts this updater again with the
                // installer's exit code, which the updater reads as its install_result.
                string script = Path.Combine(Path.GetDirectoryName(InstallerPath), "install-and-relaunch.cmd");
                File.WriteAllText(script,
                    "@echo off\r\n" +
                    $"\"{installer}\" {arguments}\r\n" +
                    $"start \"\" \"{Process.GetCurrentProcess().MainModule.FileName}\" /install_result=%ERRORLEVEL%\r\n");
                Process.Start(new ProcessStartInfo("cmd.exe", $"/c \"{script}\"") { UseShellExecute = false, CreateNoWindow = true });
            }
            else
            {
                Process.Start(new ProcessStartInfo(installer, arguments) { UseShellExecute = true });
            }
        }

        private async Task CheckForUpdates()
        {
            // A slow feed must not let the next tick check a second time alongside.
            if (Interlocked.Exchange(ref checking, 1) == 1)
            {
                return;
            }

            try
            {
                using var client = new HttpClient();
                XDocument feed = XDocument.Parse(await client.GetStringAsync(updatesUrl).ConfigureAwait(false));
                DateTime checkedAt = DateTime.UtcNow;
                settingsRepository.Write((IAutoUpdateSettings settings) => settings.LastCheckTime = checkedAt);
                CheckForUpdateExecuted?.Invoke(this, new CheckForUpdateExecutedEventArgs(checkedAt));

                var newest = feed.Descendants("item")
                    .Select(item => item.Element("enclosure"))
                    .Where(enclosure => enclosure != null)
                    .Select(enclosure => new
                    {
                        Url = (string)enclosure.Attribute("url"),
                        Version = Version.TryParse((string)enclosure.Attribute(SparkleNamespace + "version"), out var version) ? version.AddZeroRevisionIfNotSpecified() : null,
                    })
                    .Where(update => update.Url != null && update.Version != null)
                    .OrderByDescending(update => update.Version)
                    .FirstOrDefault();

                IAutoUpdateSettings state = settingsRepository.Read<IAutoUpdateSettings>();
                if (newest == null
                    || newest.Version <= RunningVersion()
                    || newest.Version.ToString() == state.SkipThisVersion)
                {
                    Log.WriteRelease(TAG, "No update available.");
                    return;
                }

                string updateVersion = newest.Version.ToString();
                string installerPath = state.DownloadedVersion == updateVersion && File.Exists(state.DownloadedUpdate)
                    ? state.DownloadedUpdate
                    : await Download(client, newest.Url, updateVersion).ConfigureAwait(false);

                InstallerPath = installerPath;
                UpdateVersion = updateVersion;
                // The pending version is what analytics reports and what a /ui start reads before saying "up to date".
                settingsRepository.Write((IAutoUpdateSettings settings) => settings.PendingUpdateVersion = updateVersion);
                Log.WriteRelease(TAG, $"Update {updateVersion} downloaded to {installerPath}.");
                UpdateFound?.Invoke();
            }
            catch (Exception ex)
            {
                Log.WriteRelease(TAG, $"Checking for updates at {updatesUrl} failed: {ex.Message}");
            }
            finally
            {
                Interlocked.Exchange(ref checking, 0);
            }
        }

        /// <summary>
        /// The version of the running program; hosted without one (no entry assembly), the suite's
        /// library's.
        /// </summary>
        private static Version RunningVersion() =>
            ApplicationVersion.GetReconstructedVersion((Assembly.GetEntryAssembly() ?? typeof(AutoUpdateService).Assembly).GetName().Version);

        private async Task<string> Download(HttpClient client, string url, string version)
        {
            string folder = Path.Combine(Path.GetTempPath(), "OfficeSuiteUpdate", version);
            Directory.CreateDirectory(folder);
            string fileName = Path.GetFileName(new Uri(new Uri(updatesUrl), url).LocalPath);
            string path = Path.Combine(folder, string.IsNullOrEmpty(fileName) ? "setup.exe" : fileName);

            using (var response = await client.GetAsync(new Uri(new Uri(updatesUrl), url)).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                using var file = File.Create(path);
                await response.Content.CopyToAsync(file).ConfigureAwait(false);
            }

            settingsRepository.Write((IAutoUpdateSettings settings) =>
            {
                settings.DownloadedUpdate = path;
                settings.DownloadedVersion = version;
            });
            return path;
        }
    }
}
