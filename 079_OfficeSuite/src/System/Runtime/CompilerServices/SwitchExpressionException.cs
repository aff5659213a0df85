namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The exception that a switch expression throws when no arm matches, where the target
    /// framework lacks this type (the recurrence editors throw it for a week number they do not
    /// know).
    /// </summary>
    public sealed class SwitchExpressionException : InvalidOperationException
    {
        public SwitchExpressionException()
        {
        }

        public SwitchExpressionException(object unmatchedValue)
            : base("Non-exhaustive switch expression failed to match its input. Unmatched value: " + unmatchedValue)
        {
            UnmatchedValue = unmatchedValue;
        }

        public object UnmatchedValue { get; }
    }
}
