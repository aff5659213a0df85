using System;

namespace OfficeSuite.ApplicationLauncher.Logging
{
    /// <summary>
    /// The launcher's logger, written by <see cref="Log4NetLogger"/>.
    /// </summary>
    public interface ILogger
    {
        void Log(LogType logtype, string message, params object[] details);

        void Log(LogType logtype, string message);

        void Log(string message);

        void LogException(Exception ex);
    }
}
