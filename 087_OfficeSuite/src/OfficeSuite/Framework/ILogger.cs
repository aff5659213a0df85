/*
 * Defines a logging contract with message overloads taking an optional log type and details, plus
 * a separate method for exceptions.
 */
using log4net;
using System;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// Logger Interface
    /// </summary>
    public interface ILogger
    {

        void Log(LogType logtype, string message, params object[] details);

        void Log(LogType logtype, string message);

        void Log(string message);

        void LogException(Exception ex);
    }
}
