using System;

namespace OfficeSuite.ApplicationLauncher.Logging
{
    /// <summary>
    /// The kind of a launcher log entry; one bit each, so LoggerSettings.ShowLogTypes can mask them.
    /// </summary>
    [Flags]
    public enum LogType
    {
        Debug = 1,
        Info = 2,
        Warning = 4,
        Error = 8,
        Exception = 16,
        All = Debug | Info | Warning | Error | Exception
    }
}
