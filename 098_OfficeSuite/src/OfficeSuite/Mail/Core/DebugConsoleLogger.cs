/*
 * Implements ILogger by dropping every message; the overload with details still runs String.Format
 * on them and discards the string, so a bad format string can still throw.
 */
using System;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Core
{
    public class DebugConsoleLogger : ILogger
    {
        public void Log(string message)
        {
        }

        public void Log(LogType logtype, string message)
        {
        }

        public void Log(LogType logtype, string message, params object[] details)
        {
            String.Format(message, details);
        }

        public void LogException(Exception ex)
        {
        }
    }
}
