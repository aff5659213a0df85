/*
 * Turns a mail query expression into an SQL string. It lexes and parses the expression with ANTLR,
 * then walks the tree with a string visitor, returning the text, the syntax errors and the
 * visitor's metadata.
 */
using System;
using System.Collections.Generic;
using Antlr4.Runtime;

namespace OfficeSuite.Mail.QueryLanguage;

public class SqlQueryVisitor
{
    public SqlQueryVisitorResult Visit(string expression)
    {
        try
        {
            // A null expression is parsed as empty input.
            var lexer = new MailQueryLanguageLexer(new AntlrInputStream(expression ?? string.Empty));
            var parser = new MailQueryLanguageParser(new CommonTokenStream(lexer))
            {
                BuildParseTree = true
            };
            var errorListener = new MailQueryErrorListener();

            // Both stages report into one listener before parsing starts, so all lexer and parser
            // errors land in a single list.
            parser.AddErrorListener(errorListener);
            lexer.AddErrorListener(errorListener);

            var visitor = new SqlStringVisitor();
            var result = visitor.Visit(parser.organizerQueryLanguage());

            return new SqlQueryVisitorResult(result, errorListener.Errors, visitor.Metadata);
        }
        catch (Exception ex)
        {
            // Any exception becomes one error message, with empty text and null metadata.
            return new SqlQueryVisitorResult(string.Empty, new List<string> { ex.Message }, null);
        }
    }
}
