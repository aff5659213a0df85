using System;
using System.Collections.Generic;

namespace QuareFen.Telemetry
{
    /// <summary>
    /// The do-nothing reporter: nothing is sent, every event id is Empty.
    /// </summary>
    public class NullTelemetry : ITelemetry
    {
        public EventId SendException(Exception exception, bool sendMultiple = true) => EventId.Empty;

        public EventId SendException(Exception exception, IDictionary<string, string> errorInfo, bool sendMultiple = true) => EventId.Empty;

        public EventId SendException(string message, Exception exception) => EventId.Empty;

        public EventId SendException(string message, Exception exception, IDictionary<string, string> errorInfo, IDictionary<string, string> tags, bool sendMultiple) => EventId.Empty;

        public EventId SendMessage(string message, SeverityLevel severityLevel = SeverityLevel.Information, bool sendMultiple = true) => EventId.Empty;

        public EventId SendEvent(string message, IDictionary<string, object> data, IDictionary<string, string> tags, SeverityLevel level, bool sendMultiple = true) => EventId.Empty;

        public ITransaction StartTransaction(string name, string operation) => new NullTransaction();

        public IDisposable WithScope(Action<IScope> configureScope)
        {
            configureScope(new NullScope());
            return new NullScope();
        }

        private sealed class NullTransaction : ITransaction
        {
            public ISpan StartChild(string operation) => new NullTransaction();

            public void SetTag(string key, string value) { }

            public void Finish() { }

            public void Finish(SpanStatus status) { }

            public void Finish(Exception exception, SpanStatus status) { }
        }

        private sealed class NullScope : IScope, IDisposable
        {
            public ITransaction Transaction { get; set; }

            public void AddAttachment(string filePath) { }

            public void SetTag(string key, string value) { }

            public void Dispose() { }
        }
    }
}
