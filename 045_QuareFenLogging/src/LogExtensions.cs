using System;

namespace QuareFen.Logging
{
    /// <summary>
    /// Writes an error to the suite's log from any object, tagged with the object's type name, as
    /// classes without a logger of their own do.
    /// </summary>
    public static class LogExtensions
    {
        public static void LogError(this object source, string message) => Log.WriteError(source.GetType().Name, message);

        public static void LogError(this object source, string message, Exception exception) =>
            Log.WriteError(source.GetType().Name, "{0} {1}", message, exception);
    }
}
