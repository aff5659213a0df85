using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.Telemetry
{
    /// <summary>
    /// The process-wide reporter: what is sent goes to the one registered with Register, which is
    /// the do-nothing NullTelemetry until a program registers another.
    /// </summary>
    public static class MsTelemetry
    {
        public static ITelemetry Instance { get; private set; } = new NullTelemetry();

        public static void Register(ITelemetry telemetry)
        {
            Instance = telemetry ?? new NullTelemetry();
        }

        public static EventId SendMessage(string message, SeverityLevel severityLevel = SeverityLevel.Information, bool sendMultiple = true)
        {
            return Instance.SendMessage(message, severityLevel, sendMultiple);
        }

        public static EventId SendException(Exception exception)
        {
            return Instance.SendException(exception);
        }

        /// <summary>
        /// Reports a named event with its properties to the registered reporter; the third argument, which the
        /// callers pass as null, is not read.
        /// </summary>
        public static EventId SendEvent(string eventName, IDictionary<string, object> properties, object context = null)
        {
            return Instance.SendEvent(eventName, properties);
        }

        /// <summary>
        /// Reports a named event with its properties, as an information message.
        /// </summary>
        public static EventId SendEvent(this ITelemetry telemetry, string eventName, IDictionary<string, object> properties)
        {
            string details = properties == null ? string.Empty : string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
            return telemetry.SendMessage(details.Length == 0 ? eventName : $"{eventName}: {details}", SeverityLevel.Information);
        }
    }
}
