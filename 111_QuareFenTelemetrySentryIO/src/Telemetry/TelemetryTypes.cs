using System;

namespace QuareFen.Telemetry
{
    public enum SeverityLevel
    {
        Debug,
        Information,
        Warning,
        Error,
        Fatal,
    }

    public enum SpanStatus
    {
        Ok,
        Cancelled,
        InternalError,
    }

    /// <summary>
    /// The id that error tracking gave a sent event; Empty when nothing was sent.
    /// </summary>
    public readonly struct EventId
    {
        public static readonly EventId Empty = new EventId(Guid.Empty);

        public EventId(Guid value) => Value = value;

        public Guid Value { get; }

        public override string ToString() => Value.ToString("n");
    }

    public interface ISpan
    {
        void SetTag(string key, string value);

        void Finish();
    }

    public interface ITransaction : ISpan
    {
        ISpan StartChild(string operation);

        void Finish(SpanStatus status);

        void Finish(Exception exception, SpanStatus status);
    }

    /// <summary>
    /// What is attached to the events sent while the scope lasts.
    /// </summary>
    public interface IScope
    {
        ITransaction Transaction { get; set; }

        /// <summary>
        /// Sends the file along with what is reported in this scope.
        /// </summary>
        void AddAttachment(string filePath);

        /// <summary>
        /// Tags what is sent from this scope, so reports can be filtered by the value.
        /// </summary>
        void SetTag(string key, string value);
    }
}
