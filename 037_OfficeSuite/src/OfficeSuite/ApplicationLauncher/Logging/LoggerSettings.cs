/*
 * Holds the logger's options. Defaults are all log types and 5 MB files; DependencyConfig lowers
 * the size to 1.
 */
namespace OfficeSuite.ApplicationLauncher.Logging
{
    public class LoggerSettings
    {
        public LogType ShowLogTypes { get; set; } = LogType.All;

        public int MaxLogFileSizeInMBytes { get; set; } = 5;

        public string LogFileName { get; set; }

        public bool AllowMultiProcessWrite { get; set; }
    }
}
