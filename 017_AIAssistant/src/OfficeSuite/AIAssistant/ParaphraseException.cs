using System;

namespace OfficeSuite.AIAssistant;

/// <summary>
/// A failed paraphrase or grammar request, with the kind of failure callers tell apart.
/// </summary>
public class ParaphraseException : Exception
{
    public ParaphraseException(ParaphraseErrorType errorType, string message)
        : base(message)
    {
        ErrorType = errorType;
    }

    public ParaphraseErrorType ErrorType { get; }
}
