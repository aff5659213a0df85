/*
 * Turns a mail query expression into SQL text. ANTLR lexes and parses the expression,
 * SqlStringVisitor walks the tree and gathers metadata, and the result carries the SQL, the
 * collected syntax errors and that metadata. A thrown exception gives an empty query whose only
 * error is the exception message.
 */
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace OfficeSuite.Mail.QueryLanguage.Mail
{
    public class SqlQueryVisitor : ISqlQueryVisitor
    {
        public SqlQueryVisitorResult Visit(string expression)
        {
            try
            {
                // Null input is parsed as empty text.
                var inputStream = new AntlrInputStream(expression ?? String.Empty);
                var lexer = new MailQueryLanguageLexer(inputStream);
                var commonTokenStream = new CommonTokenStream(lexer);
                var parser = new MailQueryLanguageParser(commonTokenStream);
                parser.BuildParseTree = true;
                var listener = new QueryErrorListener();
                parser.AddErrorListener(listener);
                lexer.AddErrorListener(listener);

                SqlStringVisitor visitor = new();
                string sqlQuery = visitor.Visit(parser.organizerQueryLanguage());

                // SearchQueryType is 0 here and in the catch path.
                return new SqlQueryVisitorResult(sqlQuery, listener.Errors, 0, visitor.Metadata);
            }
            catch (Exception e)
            {
                return new SqlQueryVisitorResult(string.Empty, new List<string> { e.Message }, 0);
            }
        }
    }
}
