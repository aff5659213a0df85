using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using QuareFen.Logging;
using QuareFen.Telemetry;
using Sentry;

namespace MiraLor.Utils
{
    /// <summary>
    /// The crash reporter of a program. Once installed, an exception that nothing caught is sent to
    /// telemetry with the files registered here (the logs) named in its details; an embedded guest
    /// also leaves the report in its queue directory, for its host to send
    /// (the crash-reload banderol).
    /// </summary>
    public static class ErrorReporting
    {
        private const string LogTag = nameof(ErrorReporting);

        private static readonly object sync = new object();
        private static readonly List<RegisteredFile> files = new List<RegisteredFile>();
        private static readonly Dictionary<string, string> sessionProperties = new Dictionary<string, string>();
        private static string guestQueueDirectory;
        private static string applicationName;
        private static IntPtr screenshotWindow;
        private static bool installed;

        /// <summary>
        /// How long the last install took.
        /// </summary>
        public static TimeSpan InstallDuration { get; private set; }

        public static void InstallCrashReporter(bool isMailApplication, string name)
        {
            Install(null, name);
        }

        public static void InstallEmbeddedGuestCrashReporter(string queueDirectory, string name)
        {
            Install(queueDirectory, name);
        }

        /// <summary>
        /// The window that a report shows: an embedded guest's own content rather than the host's
        /// window around it.
        /// </summary>
        public static void SetEmbeddedGuestScreenshotWindow(IntPtr windowHandle)
        {
            lock (sync)
                screenshotWindow = windowHandle;
        }

        public static void UninstallCrashReporter()
        {
            lock (sync)
            {
                if (!installed)
                    return;
                installed = false;
                AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
                TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
            }
        }

        /// <summary>
        /// Names a file that goes with every report; lower orders come first.
        /// </summary>
        public static void RegisterFile(string filePath, string description, uint order)
        {
            lock (sync)
            {
                files.RemoveAll(file => string.Equals(file.Path, filePath, StringComparison.OrdinalIgnoreCase));
                files.Add(new RegisteredFile(filePath, description, order));
            }
        }

        /// <summary>
        /// Keeps the telemetry session that a report belongs to, so the two can be matched.
        /// </summary>
        /// <summary>
        /// Asks Windows to start the application again with these arguments when it crashes or
        /// stops responding.
        /// </summary>
        public static void RegisterApplicationRestart(string arguments)
        {
            uint result = new QuareFen.Windows.ApplicationRecoveryAndRestart().RegisterApplicationRestartMode(arguments, QuareFen.Windows.IApplicationRecoveryAndRestart.RestartFlags.None);
            if (result != 0)
                Log.WriteError(LogTag, $"Registering the application restart failed: {result}");
        }

        /// <summary>
        /// The signed-in user's email, sent with each report; none once the user signs out.
        /// </summary>
        public static void UpdateUserEmail(string email)
        {
            lock (sync)
            {
                if (string.IsNullOrEmpty(email))
                    sessionProperties.Remove("UserEmail");
                else
                    sessionProperties["UserEmail"] = email;
            }
        }

        public static void AddSentrySessionProperties(SessionUpdate session, string telemetryHost)
        {
            lock (sync)
            {
                sessionProperties["SessionId"] = session.Id.ToString();
                sessionProperties["SessionRelease"] = session.Release;
                sessionProperties["TelemetryHost"] = telemetryHost;
            }
        }

        /// <summary>
        /// Sends what an embedded guest left in its queue directory, then removes it.
        /// </summary>
        public static void SendPendingReports(string queueDirectory)
        {
            if (!Directory.Exists(queueDirectory))
                return;

            foreach (string report in Directory.GetFiles(queueDirectory, "*.txt"))
            {
                MsTelemetry.Instance.SendMessage(File.ReadAllText(report), SeverityLevel.Fatal);
                File.Delete(report);
            }
        }

        private static void Install(string queueDirectory, string name)
        {
            var stopwatch = Stopwatch.StartNew();
            lock (sync)
            {
                guestQueueDirectory = queueDirectory;
                applicationName = name;
                if (!installed)
                {
                    installed = true;
                    AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
                    TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
                }
            }
            InstallDuration = stopwatch.Elapsed;
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception exception)
                Report(exception);
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Report(e.Exception);
        }

        private static void Report(Exception exception)
        {
            Dictionary<string, string> details;
            string queueDirectory;
            lock (sync)
            {
                details = new Dictionary<string, string>(sessionProperties) { ["Application"] = applicationName };
                if (screenshotWindow != IntPtr.Zero)
                    details["Window"] = $"0x{screenshotWindow.ToInt64():X}";
                foreach (var file in files.OrderBy(file => file.Order))
                    details[file.Description] = file.Path;
                queueDirectory = guestQueueDirectory;
            }

            Log.WriteError(LogTag, exception.ToString());
            MsTelemetry.Instance.SendException(exception, details);

            if (queueDirectory != null)
            {
                try
                {
                    Directory.CreateDirectory(queueDirectory);
                    string report = string.Join(Environment.NewLine, details.Select(detail => $"{detail.Key}: {detail.Value}").Concat(new[] { exception.ToString() }));
                    File.WriteAllText(Path.Combine(queueDirectory, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}.txt"), report);
                }
                catch (Exception writeException)
                {
                    Log.WriteError(LogTag, $"The crash report could not be queued: {writeException.Message}");
                }
            }
        }

        private sealed class RegisteredFile
        {
            public RegisteredFile(string path, string description, uint order)
            {
                Path = path;
                Description = description;
                Order = order;
            }

            public string Path { get; }

            public string Description { get; }

            public uint Order { get; }
        }
    }
}
