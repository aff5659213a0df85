using System;
using System.Collections.Generic;

namespace QuareFen.Telemetry
{
    /// <summary>
    /// Reports errors and messages of the running program to the telemetry service.
    /// </summary>
    public interface ITelemetry
    {
        void SendException(Exception exception, bool handled = true);

        /// <summary>
        /// The message says where the exception came from; the tags let reports be filtered apart.
        /// </summary>
        void SendException(string message, Exception exception, IDictionary<string, string> errorInfo, IDictionary<string, string> tags, bool handled);

        void SendMessage(string message, SeverityLevel severityLevel);
    }
}
