/*
 * Tracks in HKCU whether File Explorer needs a restart, by comparing a stored marker with the
 * current restart version "1". RestartExplorer first writes the marker, then restarts Explorer
 * through the Restart Manager wrapper, and then checks that an explorer.exe process is running.
 * All failures are logged, never thrown.
 */
using NativeWrappers.RestartManager;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using Microsoft.Win32;

namespace SynchronizerApp.SystemRegistry
{
    using System;
    using System.Diagnostics;

    public class ExplorerRestarter
    {
        private const string RegistryKey = @"Software\Quarefen\TelreZo";
        private const string RegistryValueName = "FileExplorerRestartVersion";
        private const string CurrentRestartExplorerVersion = "1";

        private readonly ILogger logger;
        private readonly IRestartManager restartManager;

        public ExplorerRestarter(ILogger logger)
        {
            this.logger = logger;
            this.restartManager = new RestartManager();
            // Forwards Restart Manager progress messages to the info log.
            this.restartManager.ReportProgress += message => this.logger.LogInfo($"Restart explorer progress: {message}");
        }

        /// <summary>
        /// Returns true only when the value was read and differs from "1". A missing key or value
        /// returns false, as does a stored "1"; a stored "0" returns true.
        /// </summary>
        public bool IsRestartExplorerRequired()
        {
            var restartExplorerVersion = QuareFen.Core.RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, RegistryKey, RegistryValueName, out string value);

            if (restartExplorerVersion && value != CurrentRestartExplorerVersion)
            {
                return true;
            }

            return false;
        }

        public void RestartExplorer()
        {
            // The marker is written before the restart is attempted, so a failed restart is not
            // reported as required again.
            this.DisableRestartExplorerRequiredCore();

            try
            {
                this.restartManager.Execute();
            }
            catch (RestartExplorerException ex)
            {
                this.logger.LogError("Error executing Restart Manager", ex);
            }
            catch (Exception ex)
            {
                this.logger.LogError("Error executing Restart Manager", ex);
            }

            this.VerifyExplorerProcess();
        }

        public void DisableRestartExplorerRequired()
        {
            this.DisableRestartExplorerRequiredCore();
        }

        private void DisableRestartExplorerRequiredCore()
        {
            QuareFen.Core.RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, RegistryKey, RegistryValueName, CurrentRestartExplorerVersion);
        }

        /// <summary>
        /// Scans all processes for one whose executable path, lowercased, ends in
        /// ":\windows\explorer.exe", so any drive letter matches. Processes whose main module can't
        /// be read are skipped. If none matches, an error is logged.
        /// </summary>
        private void VerifyExplorerProcess()
        {
            var processes = Process.GetProcesses();

            foreach (var process in processes)
            {
                try
                {
                    var isWindowsExplorer = process.MainModule.FileName.ToLower().EndsWith(@":\windows\explorer.exe");
                    if (isWindowsExplorer)
                    {
                        // When a match is found, every process in the snapshot is disposed before
                        // returning, because the remaining loop iterations, and their finally
                        // blocks, won't run.
                        foreach (var other in processes)
                        {
                            other.Dispose();
                        }

                        return;
                    }
                }
                catch
                {
                    // Do nothing
                }
                finally
                {
                    process.Dispose();
                }
            }

            this.logger.LogError("Error restarting explorer - Explorer process not found");
        }
    }
}
