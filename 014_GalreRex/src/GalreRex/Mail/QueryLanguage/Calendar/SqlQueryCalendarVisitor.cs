/*
 * Turns a calendar query string into SQL. A generated lexer and parser read the text, one error
 * listener collects problems from both, and a SqlStringVisitor walks the organizerQueryLanguage
 * parse tree to build the SQL and its metadata. A subclass replaces Now, Today and FirstDayOfWeek
 * with a fixed instant, that instant's date, and Monday.
 */
using System;
using System.Collections.Generic;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;

namespace OfficeSuite.Mail.QueryLanguage.Calendar
{
    public class SqlQueryVisitor : ISqlQueryVisitor
    {
        public SqlQueryVisitorResult Visit(string expression)
        {
            try
            {
                var inputStream = new AntlrInputStream(expression ?? string.Empty);
                var lexer = new CalendarQueryLanguageLexer(inputStream);
                var commonTokenStream = new CommonTokenStream(lexer);
                var parser = new CalendarQueryLanguageParser(commonTokenStream)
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
                // Any exception from lexing, parsing or visiting becomes a result with empty SQL,
                // the exception message as its only error, and no metadata.
                return new SqlQueryVisitorResult(string.Empty, new List<string>() { e.Message }, 0, null);
            }
        }
    }

    public class SqlStringVisitorTest : SqlStringVisitor
    {
        /// <summary>
        /// Today is the date part of the same instant, so both values describe one moment.
        /// </summary>
        public SqlStringVisitorTest(Func<Guid> newGuid, DateTime now) : base(newGuid)
        {
            Now = now;
            Today = now.Date;
        }

        protected override DateTime Now { get; }
        protected override DateTime Today { get; }
        protected override DayOfWeek FirstDayOfWeek => DayOfWeek.Monday;
    }
}
