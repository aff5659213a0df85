using System;
using System.Collections.Generic;

namespace QuareFen.Telemetry
{
    /// <summary>
    /// Reports errors, messages and timed operations to error tracking.
    /// </summary>
    public interface ITelemetry
    {
        EventId SendException(Exception exception, bool sendMultiple = true);

        EventId SendException(Exception exception, IDictionary<string, string> errorInfo, bool sendMultiple = true);

        EventId SendException(string message, Exception exception);

        /// <summary>
        /// The message says where the exception came from; the tags let reports be filtered apart.
        /// </summary>
        EventId SendException(string message, Exception exception, IDictionary<string, string> errorInfo, IDictionary<string, string> tags, bool sendMultiple = true);

        EventId SendMessage(string message, SeverityLevel severityLevel = SeverityLevel.Information, bool sendMultiple = true);

        /// <summary>
        /// Sends a named event with its data and tags at the given level.
        /// </summary>
        EventId SendEvent(string message, IDictionary<string, object> data, IDictionary<string, string> tags, SeverityLevel level, bool sendMultiple = true);

        /// <summary>
        /// Starts a timed operation; it is reported when finished.
        /// </summary>
        ITransaction StartTransaction(string name, string operation);

        /// <summary>
        /// Runs configureScope on a scope that applies to what is sent until the returned object is disposed.
        /// </summary>
        IDisposable WithScope(Action<IScope> configureScope);
    }
}
