using System;
using System.Diagnostics;

namespace QuareFen.Logging
{
    /// <summary>
    /// The suite's tagged log: each entry is written as one line, with its time, level and tag,
    /// through the <see cref="Logger"/> output (the trace listeners of the process) and the loggers
    /// registered for its level in <see cref="LoggersRegistry"/>.
    /// </summary>
    public static class Log
    {
        private static readonly Logger output = message => Trace.WriteLine(message);

        public static void WriteDebug(string tag, string format, params object[] args) => Write(LogLevel.DebugInfo, tag, format, args);

        public static void WriteRelease(string tag, string format, params object[] args) => Write(LogLevel.Info, tag, format, args);

        public static void WriteError(string tag, string format, params object[] args) => Write(LogLevel.Error, tag, format, args);

        public static void InfoWithTag(string tag, string message) => Write(LogLevel.Info, tag, message, null);

        private static void Write(LogLevel level, string tag, string format, object[] args)
        {
            // Without arguments the text is written as it is, so braces in it need no escaping.
            string message = args == null || args.Length == 0 ? format : string.Format(format, args);
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} [{tag}] {message}";
            output(line);
            LoggersRegistry.Write(level, line);
        }
    }
}
