using System;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// A logger that writes nothing, for processes that keep no log (the mail indexer).
    /// </summary>
    public class NullLogger : ILogger
    {
        public void Log(LogType logtype, string message, params object[] details)
        {
        }

        public void Log(LogType logtype, string message)
        {
        }

        public void Log(string message)
        {
        }

        public void LogException(Exception ex)
        {
        }
    }
}
