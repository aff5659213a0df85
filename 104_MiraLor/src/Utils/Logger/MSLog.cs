/*
 * Sets up file logging for the whole process and manages the log files it writes. Setup registers
 * a FileLogger with LoggersRegistry, can name a second file for startup times, and queues deletion
 * of old logs for when the dispatcher is idle. Log files are found by a name pattern per process
 * so they can be attached to telemetry scopes, and the whole log folder can be zipped into a temp
 * file. The startup-time logger is created on first use, so Setup must run before the first
 * LogStartupTime call or that file is never written.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.Telemetry;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;
using LogLevel = QuareFen.Logging.LogLevel;

namespace MiraLor.Utils.Logger
{
    public static class MSLog
    {
        /// <summary>
        /// Passed to the constructor of both the main FileLogger and the startup-time FileLogger.
        /// </summary>
        const uint LIMIT_LINES_IN_LOG_FILE = 10_000;

        /// <summary>
        /// Evaluated once, on the first LogStartupTime call. If the file name is still null then,
        /// Lazy keeps null and startup times are dropped for the rest of the process, even if Setup
        /// runs later.
        /// </summary>
        private static readonly Lazy<FileLogger> StartupTimeLogger = new Lazy<FileLogger>(() =>
        {
            if (StartupTimeLoggerFileName != null)
            {
                var logger = new FileLogger(LIMIT_LINES_IN_LOG_FILE);
                logger.Open(StartupTimeLoggerFileName);
                return logger;
            }

            return null;
        });

        /// <summary>
        /// Set by Setup only when time measurement is on; otherwise it stays null.
        /// </summary>
        private static string StartupTimeLoggerFileName { get; set; }

        /// <summary>
        /// Recomputed on each read as one calendar month before the current local time.
        /// </summary>
        private static DateTime DeleteLogsOlderThan => DateTime.Now.AddMonths(-1);

        public static void Setup(bool writeDebugLogs, bool logTimeMeasurement)
        {
            // Skips all file and dispatcher work when the code runs inside the designer.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }

            // With debug logs on, the logger is registered at the Debug level; otherwise only at
            // Release.
            LogLevel logLevel = writeDebugLogs ? LogLevel.Debug : LogLevel.Release;

            string fileName = PathConstants.LogFileName;

            string directory = Path.GetDirectoryName(fileName);

            // Makes sure the log folder exists before FileLogger opens a file in it.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                FileLogger mcFileLogger = new FileLogger(LIMIT_LINES_IN_LOG_FILE);
                // The handler is attached before Open, so a file created by Open is also reported.
                mcFileLogger.LogFileCreated += FileLogger_LogFileCreated;
                mcFileLogger.Open(fileName);

                LoggersRegistry.RegisterLogger(logLevel, mcFileLogger.WriteLine);

                if (logTimeMeasurement)
                {
                    // Replace changes every ".txt" in the path; for example, "app.txt" becomes
                    // "app.startup_time".
                    StartupTimeLoggerFileName = fileName.Replace(".txt", ".startup_time");
                }
            }

            Log.WriteRelease(nameof(Log), "Log started.");

            // Cleanup is posted at ApplicationIdle and then moved to the thread pool, so file
            // scans do not slow startup or the UI thread, and any failure is swallowed. This needs
            // Application.Current to be set.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                Task.Run(() =>
                {
                    try
                    {
                        ClearOldLogs();
                    }
                    catch
                    {
                        //ignored
                    }
                });
            }));
        }

        /// <summary>
        /// The trailing wildcard also matches names with text after ".txt". For process 4,
        /// "*_pid4.txt*" matches "x_pid4.txt" but not "x_pid42.txt".
        /// </summary>
        public static string[] GetLogsForProcessId(int processId)
        {
            return Directory.GetFiles(PathConstants.LogFilesDirectory, $"*_pid{processId}.txt*");
        }

        public static void AttachLogsToTelemetryScope(IScope scope)
        {
            AttachLogsToTelemetryScope(scope, Process.GetCurrentProcess().Id);
        }

        /// <summary>
        /// Adds each matching file as its own attachment; if no file matches, nothing is added.
        /// </summary>
        public static void AttachLogsToTelemetryScope(IScope scope, int processId)
        {
            var logFiles = GetLogsForProcessId(processId);
            foreach (var logFile in logFiles)
            {
                scope.AddAttachment(logFile);
            }
        }

        public static void LogStartupTime(string action, TimeSpan duration)
        {
            // Writes one line such as "Load - 125.5", with the time in milliseconds, and does
            // nothing while the startup logger is null.
            StartupTimeLogger.Value?.WriteLine($"{action} - {duration.TotalMilliseconds}");
        }

        public static async Task<string> CreateLogZipPackageAsync()
        {
            try
            {
                var logFileNames = Directory.GetFiles(PathConstants.LogFilesDirectory);
                // Callers get an empty string here and on any failure; a non-empty result is
                // always the zip path.
                if (logFileNames.Length == 0)
                {
                    return string.Empty;
                }

                var tempPath = Path.GetTempPath();
                // The timestamp goes down to the second, so two calls in the same second use the
                // same path and FileMode.Create overwrites the earlier zip.
                var zipFilePath = Path.Combine(tempPath, $"Logs_{DateTime.Now:yyyyMMddHHmmss}.zip");
                using (var zipToOpen = new FileStream(zipFilePath, FileMode.Create))
                {
                    using (var archive = new ZipArchive(zipToOpen, ZipArchiveMode.Create))
                    {
                        foreach (var logFileName in logFileNames)
                        {
                            // Entries use the bare file name, so the archive has no folders.
                            var zipEntryName = Path.GetFileName(logFileName);
                            var entry = archive.CreateEntry(zipEntryName);
                            using (var entryStream = entry.Open())
                            using (var logFileStream = GetFileStream(logFileName))
                            {
                                // If any single file cannot be opened or copied, the whole package
                                // fails and an empty string is returned.
                                await logFileStream.CopyToAsync(entryStream);
                            }
                        }
                    }
                }

                return zipFilePath;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// First tries a read that denies other writers. If that fails, usually because the active
        /// logger still has the file open for writing, it retries with read and write sharing. An
        /// exception from the second attempt goes to the caller.
        /// </summary>
        private static Stream GetFileStream(string filePath)
        {
            try
            {
                return new FileStream(filePath, FileMode.Open, FileAccess.Read,
                    FileShare.Read);
            }
            catch
            {
                //ignored
            }

            return new FileStream(filePath, FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite);
        }

        /// <summary>
        /// Registers each new log file with error reporting and ignores any exception, so a
        /// reporting failure cannot disturb logging.
        /// </summary>
        private static void FileLogger_LogFileCreated(FileLogger sender, string filePath)
        {
            try
            {
                ErrorReporting.RegisterFile(filePath, description: "Log file", 3);
            }
            catch { }
        }

        private static void ClearOldLogs()
        {
            // Checks every file in the folder, not only ".txt" logs, by its local last-write time.
            var logFileNames = Directory.GetFiles(PathConstants.LogFilesDirectory);
            var thresholdTime = DeleteLogsOlderThan;
            foreach (var logFilePath in logFileNames)
            {
                var logFileInfo = new FileInfo(logFilePath);
                if (logFileInfo.LastWriteTime < thresholdTime)
                {
                    try
                    {
                        // If a delete fails, for example on a locked file, that file is skipped
                        // and the rest are still checked.
                        logFileInfo.Delete();
                    }
                    catch { }
                }
            }
        }
    }
}
