using System.Collections.Generic;
using System.IO;
using Antlr4.Runtime;

namespace OfficeSuite.Mail.QueryLanguage;

/// <summary>
/// Collects the syntax errors of a query's lexer and parser instead of writing them out, so a
/// malformed query comes back with its errors in the visitor result.
/// </summary>
public class QueryErrorListener : IAntlrErrorListener<IToken>, IAntlrErrorListener<int>
{
    private readonly List<string> errors = new List<string>();

    public IEnumerable<string> Errors => errors;

    public void SyntaxError(TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
    {
        errors.Add($"{charPositionInLine}: {msg}");
    }

    public void SyntaxError(TextWriter output, IRecognizer recognizer, int offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
    {
        errors.Add($"{charPositionInLine}: {msg}");
    }
}
