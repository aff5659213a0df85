using System;
using System.IO;

namespace OfficeSuite.Cef
{
    /// <summary>
    /// The embedded browser's log levels, as the Organizer's settings name them.
    /// </summary>
    public enum LogSeverity
    {
        Default,
        Verbose,
        Info,
        Warning,
        Error,
        Fatal,
        Disable = 99
    }

    /// <summary>
    /// What the embedded browser starts with: its cache folder, debugging port and log.
    /// </summary>
    public class CefAppSettings
    {
        public string CachePath { get; set; }

        public int RemoteDebuggingPort { get; set; }

        public string LogFile { get; set; }

        public LogSeverity LogSeverity { get; set; }

        public int UncaughtExceptionStackSize { get; set; }
    }

    /// <summary>
    /// Loads the embedded browser once per process: Setup keeps the settings, EnsureInitialized starts it
    /// (its cache folder made first), Unload ends it. The browser engine itself is a renderer that is not
    /// rebuilt here (stubs/CefSharp): starting it prepares its folders and marks it loaded.
    /// </summary>
    public static class CefLoader
    {
        private static readonly object sync = new object();

        public static CefAppSettings Settings { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Setup(CefAppSettings settings)
        {
            lock (sync)
            {
                if (IsInitialized)
                {
                    throw new InvalidOperationException("The embedded browser is already loaded.");
                }

                Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            }
        }

        public static void EnsureInitialized()
        {
            lock (sync)
            {
                if (IsInitialized)
                {
                    return;
                }

                if (Settings == null)
                {
                    throw new InvalidOperationException("CefLoader.Setup must run before the embedded browser is loaded.");
                }

                if (!string.IsNullOrEmpty(Settings.CachePath))
                {
                    Directory.CreateDirectory(Settings.CachePath);
                }

                IsInitialized = true;
            }
        }

        public static void Unload()
        {
            lock (sync)
            {
                IsInitialized = false;
            }
        }
    }
}
