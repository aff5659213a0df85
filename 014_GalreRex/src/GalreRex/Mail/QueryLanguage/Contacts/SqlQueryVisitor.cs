/*
 * Turns a contacts query string into SQL over the Contact table. The generated lexer and parser
 * share one error listener, the organizerQueryLanguage rule is parsed, and SqlStringVisitor walks
 * the tree to build the statement and its keyword metadata. Any exception, including the
 * NotSupportedException raised for boolean values, comes back as a result with empty SQL and the
 * message as its only error.
 */
using System;
using System.Collections.Generic;
using Antlr4.Runtime;


namespace OfficeSuite.Mail.QueryLanguage.Contacts
{
    public class SqlQueryVisitor : ISqlQueryVisitor
    {
        public SqlQueryVisitorResult Visit(string expression)
        {
            try
            {
                var inputStream = new AntlrInputStream(expression ?? string.Empty);
                var lexer = new ContactsQueryLanguageLexer(inputStream);
                var commonTokenStream = new CommonTokenStream(lexer);
                var parser = new ContactsQueryLanguageParser(commonTokenStream)
                {
                    BuildParseTree = true
                };
                var errorListener = new QueryErrorListener();
                parser.AddErrorListener(errorListener);
                lexer.AddErrorListener(errorListener);

                var tree = parser.organizerQueryLanguage();
                var visitor = new SqlStringVisitor();
                var sql = visitor.Visit(tree);

                return new SqlQueryVisitorResult(sql, errorListener.Errors, 0, visitor.Metadata);
            }
            catch (Exception e)
            {
                return new SqlQueryVisitorResult(string.Empty, new List<string>() {e.Message}, 0, null);
            }
        }
    }
}
