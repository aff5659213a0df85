/*
 * Declares the assistant's modes, paraphrase styles and paraphrase error kinds; it holds no
 * behavior.
 */
namespace OfficeSuite.AIAssistant;

public enum AIMode
{
    Paraphrase,
    Grammar
}

public enum ParaphraseMode
{
    Standard,
    Formal,
    Summary,
    Expand
}

public enum ParaphraseErrorType
{
    HttpError,
    ServerError,
    ClientError,
    RateExceeded,
    OutOfTokens
}
