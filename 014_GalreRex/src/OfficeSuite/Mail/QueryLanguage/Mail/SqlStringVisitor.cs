/*
 * Turns a parsed mail filter query into one SQL SELECT over MailMessageSummary by walking the
 * ANTLR parse tree, building the SQL as a side effect while child results are only passed through.
 * A stack of string lists holds the conditions: AND, OR, NOT and bracket nodes push a list, their
 * children append SQL fragments, and on exit the list is joined and added to the enclosing list.
 * Each unbracketed expression gets a fresh ExprContext that VisitField, VisitComparisonOperator
 * and VisitValue fill with a field, an operator and a typed value, and its ToText renders either a
 * column comparison or a full-text MATCH subquery. Keywords and values met along the way are
 * collected in two lists that Metadata exposes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using OfficeSuite.Mail.QueryLanguage.Utils;
using static MailQueryLanguageParser;
namespace OfficeSuite.Mail.QueryLanguage.Mail
{
    /// <summary>
    /// Converts the Email filter query to SQL string.
    /// </summary>
    public class SqlStringVisitor : MailQueryLanguageParserBaseVisitor<string>
    {
        /// <summary>
        /// One list per open grouping level; Visit pushes the root list, and each grouping visitor
        /// pushes its own, pops it on exit and adds the joined text to the list below, so every
        /// push is matched by a pop.
        /// </summary>
        private readonly Stack<List<string>> contextStack = new Stack<List<string>>();

        /// <summary>
        /// Gets the first day of week.
        /// </summary>
        protected virtual DayOfWeek FirstDayOfWeek { get; } = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

        /// <summary>
        /// Gets current date and time.
        /// </summary>
        protected virtual DateTime Now
        {
            // Now, Today and FirstDayOfWeek are the values passed to QueryLanguageHelper for
            // relative date keywords; being virtual, a subclass can supply fixed values in place
            // of the system clock and culture.
            get { return DateTime.Now; }
        }

        /// <summary>
        /// Gets current date.
        /// </summary>
        protected virtual DateTime Today
        {
            get { return DateTime.Today; }
        }

        /// <summary>
        /// Gets the keywords and values collected from the filter query.
        /// </summary>
        public SqlStringVisitorMetadata Metadata
        {
            // Builds a new metadata object on each read from the keyword and value lists of the
            // most recent Visit, which replaces both lists when it starts.
            get { return new SqlStringVisitorMetadata(keywordsMap, valuesMap, null); }
        }

        /// <summary>
        /// Byte multipliers for the kb, mb and gb suffixes in VisitFileSizeValue; mbBytes also
        /// sizes the message-size labels below.
        /// </summary>
        private const int kbBytes = 1024;
        private const int mbBytes = 1048576;
        private const int gbBytes = 1073741824;

        /// <summary>
        /// Parsed case-insensitively from an enum value, then cast to int, so Low, Normal and High
        /// become 0, 1 and 2 in the SQL comparison.
        /// </summary>
        private enum ImportanceEnum
        {
            Low,
            Normal,
            High
        }

        /// <summary>
        /// The declared order matters: GetMessageSize uses messageSize - 1 to reach the next
        /// smaller label's upper limit, so labels must stay sorted from smallest to largest.
        /// </summary>
        private enum MessageSizeEnum
        {
            Tiny,
            Small,
            Medium,
            Large,
            VeryLarge,
            Huge,
            Enormous
        }

        /// <summary>
        /// Unsupported has no entry in fieldSearchKeyMap; ToText still checks for it before using a
        /// key.
        /// </summary>
        private enum SearchKey
        {
            Subject,
            Content,
            Attachment,
            From,
            To,
            Cc,
            Bcc,
            Date,
            Received,
            Sent,
            MessageSize,
            Importance,
            HasAttachment,
            Read,
            HasFlag,
            Unsupported
        }

        /// <summary>
        /// Keys are lowercase because VisitField lowercases the field text before lookup; several
        /// aliases share one key, such as content, contents and body.
        /// </summary>
        private static readonly Dictionary<string, SearchKey> fieldSearchKeyMap = new Dictionary<string, SearchKey>
            {
                { "subject", SearchKey.Subject },
                { "content", SearchKey.Content },
                { "contents", SearchKey.Content },
                { "body", SearchKey.Content },
                { "attachment", SearchKey.Attachment },
                { "from", SearchKey.From },
                { "to", SearchKey.To },
                { "cc", SearchKey.Cc },
                { "bcc", SearchKey.Bcc },
                { "date", SearchKey.Date },
                { "received", SearchKey.Received },
                { "sent", SearchKey.Sent },
                { "messagesize", SearchKey.MessageSize },
                { "importance", SearchKey.Importance },
                { "hasattachment", SearchKey.HasAttachment },
                { "hasattachments", SearchKey.HasAttachment },
                { "read", SearchKey.Read },
                { "hasflag", SearchKey.HasFlag }
            };

        /// <summary>
        /// Ties a column name to the MailMessageSummary table, so such fields compare against that
        /// table directly instead of a full-text index.
        /// </summary>
        private class MailDataTableField : DataTableField
        {
            public MailDataTableField(string columnName) : base("MailMessageSummary", columnName)
            {

            }
        }

        /// <summary>
        /// IndexTableField entries become MATCH subqueries against a full-text table, while
        /// MailDataTableField entries become direct column comparisons; date, received and sent all
        /// read UtcDeliveryDate, and read and hasflag use an empty column name because
        /// GetStringValue builds their whole flag expression.
        /// </summary>
        private static readonly Dictionary<SearchKey, FieldToTableMapping> searchKeyTableMap = new Dictionary<SearchKey, FieldToTableMapping>
            {
                { SearchKey.Subject, new IndexTableField("MailMessageSubjectIndex") },
                { SearchKey.Content, new IndexTableField("MailMessagePartContentIndex") },
                { SearchKey.Attachment, new IndexTableField("MailMessagePartFileNameIndex") },
                { SearchKey.From, new IndexTableField("MailMessageSenderIndex") },
                { SearchKey.To, new IndexTableField("MailMessageToIndex") },
                { SearchKey.Cc, new IndexTableField("MailMessageCcIndex") },
                { SearchKey.Bcc, new IndexTableField("MailMessageBccIndex") },
                { SearchKey.Date, new MailDataTableField("UtcDeliveryDate") },
                { SearchKey.Received, new MailDataTableField("UtcDeliveryDate") },
                { SearchKey.Sent, new MailDataTableField("UtcDeliveryDate") },
                { SearchKey.MessageSize, new MailDataTableField("Size") },
                { SearchKey.Importance, new MailDataTableField("Importance") },
                { SearchKey.HasAttachment, new MailDataTableField("AttachmentsCount") },
                { SearchKey.Read, new MailDataTableField("") },
                { SearchKey.HasFlag, new MailDataTableField("") }
            };

        // Upper limit value of the file size of the message with a given size label.
        private Dictionary<MessageSizeEnum, ulong> messageSizeHighLimitMap = new Dictionary<MessageSizeEnum, ulong>
            {
                { MessageSizeEnum.Tiny, 10240 }, // 10 KB
                { MessageSizeEnum.Small, 25600 }, // 25 KB
                { MessageSizeEnum.Medium, mbBytes }, // 1MB
                { MessageSizeEnum.Large, mbBytes * 5 }, // 5MB
                { MessageSizeEnum.VeryLarge, mbBytes * 10 },  // 10MB
                { MessageSizeEnum.Huge, mbBytes * 25 }, // 25MB
                { MessageSizeEnum.Enormous, ulong.MaxValue }  // > 25MB infinite
            };

        /// <summary>
        /// Maps a size label and operator to an inclusive byte range. For Medium,
        /// HigherThanOrEquals gives 25601 to ulong.MaxValue, HigherThan gives 1048577 to
        /// ulong.MaxValue, LessThan gives 0 to 25600, LessThanOrEquals gives 0 to 1048576, and any
        /// other operator gives the label's own band, 25601 to 1048576.
        /// </summary>
        private (ulong, ulong) GetMessageSize(MessageSizeEnum messageSize, Operator operatorType)
        {
            ulong lowLimit = 0;
            ulong highLimit = 0;
            if (operatorType == Operator.HigherThan || operatorType == Operator.HigherThanOrEquals)
            {
                // Greater-than ranges are open at the top, so the upper bound is the Enormous
                // limit.
                highLimit = messageSizeHighLimitMap[MessageSizeEnum.Enormous];

                if (operatorType == Operator.HigherThanOrEquals)
                {
                    // For Tiny, there is nothing lower.
                    if (messageSize != MessageSizeEnum.Tiny)
                    {
                        // Starts one byte above the previous label's limit so the range begins
                        // exactly where this label's band begins.
                        lowLimit = messageSizeHighLimitMap[messageSize - 1] + 1;
                    }
                }
                else
                {
                    lowLimit = messageSizeHighLimitMap[messageSize];
                    // Enormous already holds ulong.MaxValue, and adding one would wrap to zero, so
                    // the increment is skipped in that case.
                    if (lowLimit != ulong.MaxValue)
                    {
                        lowLimit++;
                    }
                }
            }
            else if (operatorType == Operator.LessThan)
            {
                // For tiny, there is nothing lower.
                if (messageSize != MessageSizeEnum.Tiny)
                {
                    // Strictly smaller than a label means at most the previous label's upper
                    // limit; for Tiny the upper bound stays 0.
                    highLimit = messageSizeHighLimitMap[messageSize - 1];
                }
            }
            else if (operatorType == Operator.LessThanOrEquals)
            {
                highLimit = messageSizeHighLimitMap[messageSize];
            }
            else
            {
                // Any operator not handled above, such as an equality, selects only the band of
                // this label.
                highLimit = messageSizeHighLimitMap[messageSize];

                // For tiny, there is nothing lower.
                if (messageSize != MessageSizeEnum.Tiny)
                {
                    lowLimit = messageSizeHighLimitMap[messageSize - 1] + 1;
                }
            }
            return (lowLimit, highLimit);
        }

        private List<FieldValueMap> keywordsMap = new List<FieldValueMap>();

        private List<FieldValueMap> valuesMap = new List<FieldValueMap>();

        public override string Visit([NotNull] IParseTree tree)
        {
            // Fresh lists for each run; the ExprContext instances created during this walk capture
            // these lists, so Metadata reports only this query.
            keywordsMap = new List<FieldValueMap>();
            valuesMap = new List<FieldValueMap>();
            contextStack.Push(new List<string>());
            base.Visit(tree);
            var conditionStrings = contextStack.Pop();
            // Top-level conditions not grouped by an AND or OR node are combined with AND.
            var wherePart = string.Join(" AND ", conditionStrings);
            var sb = new StringBuilder("SELECT Id FROM MailMessageSummary WHERE ");
            sb.Append(wherePart);
            return sb.ToString();
        }

        public override string VisitErrorNode([NotNull] IErrorNode node)
        {
            return base.VisitErrorNode(node);
        }

        /// <summary>
        /// Dispatches on the token type the lexer matched, converting the text into a typed value
        /// on the current ExprContext; it needs the field and operator already set on exprContext,
        /// so the field and operator nodes must be visited before the value.
        /// </summary>
        public override string VisitValue([NotNull] ValueContext context)
        {
            if (context.BOOLEAN() != null)
            {
                var stringValue = context.BOOLEAN().ToString();
                VisitBooleanValue(stringValue);
            }
            else if (context.ENUM() != null)
            {
                // Lowercased so enum names match case-insensitively; VisitEnumValue also parses
                // with ignoreCase.
                var stringValue = context.ENUM().ToString().ToLower();
                VisitEnumValue(stringValue);
            }
            else if (context.INT() != null)
            {
            }
            else if (context.FILESIZE() != null)
            {
                var stringValue = context.GetText();
                VisitFileSizeValue(stringValue);
            }
            else if (context.DATE() != null)
            {
                var stringValue = context.GetText();
                VisitDateValue(stringValue);
            }
            else if (context.DATE_MONTH_YEAR() != null)
            {
                var stringValue = context.GetText();
                VisitDateMonthYearValue(stringValue);
            }
            else if (context.DATE_YEAR() != null)
            {
                var stringValue = context.GetText();
                VisitDateYearValue(stringValue);
            }
            else if (context.DATE_DAY() != null)
            {
                var stringValue = context.GetText();
                VisitDateDayValue(stringValue);
            }
            else
            {
                // Plain text, such as a quoted search word, is kept as written; ToText and
                // GetMatchPhrase later quote and escape it.
                exprContext.Value = context.GetText();
            }

            return base.VisitValue(context);
        }

        private void VisitBooleanValue(string stringValue)
        {
            // A single-space operator marks the value as a finished SQL fragment, so ToText
            // neither quotes nor escapes it.
            exprContext.Operator = " ";

            // Only true or yes, in any case, give true; null and every other text give false.
            exprContext.Value = stringValue == null || !stringValue.Equals("true", StringComparison.InvariantCultureIgnoreCase) && !stringValue.Equals("yes", StringComparison.InvariantCultureIgnoreCase) ? false : true;
            exprContext.AddToValueMap(exprContext.Field, exprContext.Value);
        }

        private void VisitEnumValue(string stringValue)
        {
            // Spaces are removed so a value such as very large parses as VeryLarge.
            var enumValue = stringValue.Replace(" ", string.Empty);

            if (fieldSearchKeyMap.TryGetValue(exprContext.Field, out SearchKey searchKey))
            {
                if (searchKey == SearchKey.Date || searchKey == SearchKey.Received || searchKey == SearchKey.Sent)
                {
                    // All three lookups must succeed; if any fails, Value is left as it was and
                    // only the value map entry is added.
                    if (Enum.TryParse<DateEnum>(enumValue, true, out var dateEnum) && QueryLanguageHelper.OperatorMap.TryGetValue(exprContext.Operator, out var operatorType) && QueryLanguageHelper.DateEnumPeriodMap.TryGetValue(dateEnum, out var period))
                    {
                        var (start, end) = QueryLanguageHelper.GetDateEnumPeriod(dateEnum, Now, Today, FirstDayOfWeek);
                        (start, end) = QueryLanguageHelper.AdjustPeriodToOperator(start, end, period, operatorType);
                        // Only the start is always converted; DateTime.MaxValue marks an open end
                        // and is kept as it is.
                        start = start.ToUniversalTime();
                        if (end != DateTime.MaxValue)
                        {
                            end = end.ToUniversalTime();
                        }
                        exprContext.Operator = " ";
                        // The range is written as tick counts because date columns are compared
                        // with ticks, matching how GetStringValue renders DateTime values.
                        exprContext.Value = $"BETWEEN {start.Ticks} AND {end.Ticks}";
                    }
                }
                else if (searchKey == SearchKey.MessageSize)
                {
                    if (Enum.TryParse<MessageSizeEnum>(enumValue, true, out var messageSize) && QueryLanguageHelper.OperatorMap.TryGetValue(exprContext.Operator, out var operatorType))
                    {
                        var (low, high) = GetMessageSize(messageSize, operatorType);
                        exprContext.Operator = " ";
                        // For an operator that reaches the final branch of GetMessageSize, Large
                        // gives BETWEEN 1048577 AND 5242880, which ToText puts after the column
                        // with a space.
                        exprContext.Value = $"BETWEEN {low} AND {high}";
                    }
                }
                else if (searchKey == SearchKey.Importance)
                {
                    if (Enum.TryParse<ImportanceEnum>(enumValue, true, out var importance))
                    {
                        // The operator is left as written, so the enum's ordinal is compared
                        // directly, for example High as 2.
                        exprContext.Value = (int)importance;
                    }
                }
            }
            else
            {
                // An enum value is accepted only for fields listed in fieldSearchKeyMap.
                throw new NotSupportedException("ENUM '" + stringValue + " is not supported.'");
            }

            // Records the space-stripped label text, not the computed range or number.
            exprContext.AddToValueMap(exprContext.Field, enumValue);
        }

        private void VisitFileSizeValue(string stringValue)
        {
            // The kb, mb and gb checks must come before the bare b check because each of those
            // suffixes also contains b; each branch drops the last two characters, so the suffix
            // is expected at the end, as in 10kb giving 10 × 1024 = 10240.
            if (StringUtils.ContainsIgnoreCase(stringValue, "kb"))
            {
                if (int.TryParse(stringValue.Substring(0, stringValue.Length - 2), out var kilobytes))
                {
                    // This multiplies as long, like the mb and gb branches. For example 5mb gives
                    // 5 × 1048576 = 5242880.
                    exprContext.Value = (long)kilobytes * kbBytes;
                }
            }
            else if (StringUtils.ContainsIgnoreCase(stringValue, "mb"))
            {
                if (int.TryParse(stringValue.Substring(0, stringValue.Length - 2), out var megabytes))
                {
                    exprContext.Value = (long)megabytes * mbBytes;
                }
            }
            else if (StringUtils.ContainsIgnoreCase(stringValue, "gb"))
            {
                if (int.TryParse(stringValue.Substring(0, stringValue.Length - 2), out var gigabytes))
                {
                    // The long cast keeps large sizes from overflowing int: 3gb is 3 × 1073741824
                    // = 3221225472, above int.MaxValue.
                    exprContext.Value = (long)gigabytes * gbBytes;
                }
            }
            else if (StringUtils.ContainsIgnoreCase(stringValue, "b"))
            {
                // A bare b suffix drops one character, so 500b gives the int 500.
                if (int.TryParse(stringValue.Substring(0, stringValue.Length - 1), out var bytes))
                {
                    exprContext.Value = bytes;
                }
            }
            else
            {
                if (int.TryParse(stringValue, out var bytes))
                {
                    exprContext.Value = bytes;
                }
            }

            // Value starts as null on a fresh ExprContext, so null here means no branch parsed a
            // number.
            if (exprContext.Value == null)
            {
                throw new FormatException();
            }
        }

        private void VisitDateValue(string stringValue)
        {
            // DateTime.Parse reads the text with the current culture.
            var date = DateTime.Parse(stringValue);
            // For > the value moves to the last tick of the given day, so the whole day is
            // excluded; for <= the same end point includes the whole day.
            if (exprContext.Operator == ">")
            {
                date = date.AddDays(1).AddTicks(-1);
                exprContext.Value = date.ToUniversalTime();
            }
            else if (exprContext.Operator == "<=")
            {
                date = date.AddDays(1).AddTicks(-1);
                exprContext.Value = date.ToUniversalTime();
            }
            else if (exprContext.Operator == "=")
            {
                // An equality becomes a BETWEEN over the first and last tick of the day, both in
                // UTC ticks.
                var start = date;
                var end = start.AddDays(1).AddTicks(-1).ToUniversalTime();
                start = start.ToUniversalTime();
                exprContext.Operator = " ";
                exprContext.Value = $"BETWEEN {start.Ticks} AND {end.Ticks}";
            }
            else
            {
                // The remaining operators, such as < and >=, compare against the start of the day;
                // GetStringValue converts it to UTC ticks.
                exprContext.Value = date;
            }
        }

        private void VisitDateMonthYearValue(string stringValue)
        {
            // Accepts a full or abbreviated English month name, optionally followed by a two- or
            // four-digit year, with or without a space.
            var formats = new[]
            {
                "MMM",
                "MMMM",
                "MMM yyyy",
                "MMMyyyy",
                "MMM yy",
                "MMMyy",
                "MMMM yyyy",
                "MMMMyyyy",
                "MMMM yy",
                "MMMMyy"
            };

            var date = DateTime.ParseExact(stringValue, formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
            // Month values follow the same pattern as whole days: > and <= use the month's last
            // tick, = spans the full month, and other operators use its first instant.
            if (exprContext.Operator == ">")
            {
                date = date.AddMonths(1).AddTicks(-1);
                exprContext.Value = date.ToUniversalTime();
            }
            else if (exprContext.Operator == "<=")
            {
                date = date.AddMonths(1).AddTicks(-1);
                exprContext.Value = date.ToUniversalTime();
            }
            else if (exprContext.Operator == "=")
            {
                var start = date;
                var end = start.AddMonths(1).ToUniversalTime().AddTicks(-1);
                start = start.ToUniversalTime();
                exprContext.Operator = " ";
                exprContext.Value = $"BETWEEN {start.Ticks} AND {end.Ticks}";
            }
            else
            {
                exprContext.Value = date.ToUniversalTime();
            }
        }

        private void VisitDateYearValue(string stringValue)
        {
            // Only a four-digit year is accepted; the parsed date is the first instant of that
            // year, and the year is then handled like a day or month.
            var date = DateTime.ParseExact(stringValue, "yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None);
            if (exprContext.Operator == ">")
            {
                date = date.AddYears(1).AddTicks(-1);
                exprContext.Value = date.ToUniversalTime();
            }
            else if (exprContext.Operator == "<=")
            {
                date = date.AddYears(1).AddTicks(-1);
                exprContext.Value = date.ToUniversalTime();
            }
            else if (exprContext.Operator == "=")
            {
                var start = date;
                var end = start.AddYears(1).AddTicks(-1).ToUniversalTime();
                start = start.ToUniversalTime();
                exprContext.Operator = " ";
                exprContext.Value = $"BETWEEN {start.Ticks} AND {end.Ticks}";
            }
            else
            {
                exprContext.Value = date;
            }
        }

        private void VisitDateDayValue(string stringValue)
        {
            int dayIndex;
            // Full invariant day names are tried first, then the abbreviations; both invariant
            // arrays start with Sunday, so the array index equals the DayOfWeek number, for
            // example Tuesday at index 2.
            var day = CultureInfo.InvariantCulture.DateTimeFormat.DayNames.FirstOrDefault(x => x.Equals(stringValue, StringComparison.InvariantCultureIgnoreCase));
            if (!string.IsNullOrEmpty(day))
            {
                dayIndex = CultureInfo.InvariantCulture.DateTimeFormat.DayNames.ToList().IndexOf(day);
            }
            else
            {
                day = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedDayNames.FirstOrDefault(x => x.Equals(stringValue, StringComparison.InvariantCultureIgnoreCase));
                dayIndex = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedDayNames.ToList().IndexOf(day);
            }

            var dayOfWeek = (DayOfWeek)dayIndex;
            // The day name is resolved to a concrete date relative to the current day through
            // DateUtils.DayOfWeek, then treated like a single day in VisitDateValue.
            var date = DateUtils.DayOfWeek(DateTime.Today, dayOfWeek);
            if (exprContext.Operator == ">")
            {
                date = date.AddDays(1).AddTicks(-1);
                exprContext.Value = date.ToUniversalTime();
            }
            else if (exprContext.Operator == "<=")
            {
                date = date.AddDays(1).AddTicks(-1);
                exprContext.Value = date.ToUniversalTime();
            }
            else if (exprContext.Operator == "=")
            {
                var start = date;
                var end = start.AddDays(1).AddTicks(-1).ToUniversalTime();
                start = start.ToUniversalTime();
                exprContext.Operator = " ";
                exprContext.Value = $"BETWEEN {start.Ticks} AND {end.Ticks}";
            }
            else
            {
                exprContext.Value = date;
            }
        }

        public override string VisitSearchConditionAnd([NotNull] SearchConditionAndContext context)
        {
            // Conditions produced inside this node gather in their own list and are joined with
            // AND into one entry in the parent list.
            contextStack.Push(new List<string>());
            var result = base.VisitSearchConditionAnd(context);
            var conditions = contextStack.Pop();
            contextStack.Peek().Add(string.Join(" AND ", conditions));
            return result;
        }

        public override string VisitSearchCondition([NotNull] SearchConditionContext context)
        {
            // Same as VisitSearchConditionAnd but joined with OR; no parentheses are added here,
            // and grouping comes only from bracketed expressions.
            contextStack.Push(new List<string>());
            var result = base.VisitSearchCondition(context);
            var conditions = contextStack.Pop();
            contextStack.Peek().Add(string.Join(" OR ", conditions));
            return result;
        }

        public override string VisitSearchConditionNot([NotNull] SearchConditionNotContext context)
        {
            // A list is pushed only when NOT is present, so without NOT the child conditions go
            // straight into the parent's list.
            if (context.NOT() != null)
            {
                contextStack.Push(new List<string>());
            }


            var result = base.VisitSearchConditionNot(context);

            if (context.NOT() != null)
            {
                // The negated part must have produced exactly one combined condition, which is
                // prefixed with NOT; any other count throws.
                if (contextStack.Peek().Count == 1)
                {
                    var conditions = contextStack.Pop();
                    contextStack.Peek().Add(" NOT " + conditions.First());
                    return result;
                }
                else
                {
                    throw new Exception($"{contextStack} must have only one element when exiting VisitSearchConditionNot.");
                }
            }

            return result;
        }

        public override string VisitComparisonOperator([NotNull] ComparisonOperatorContext context)
        {
            // Stores the operator text exactly as written, such as :, =, > or <=; ToText writes it
            // between column and operand with no spaces around it.
            exprContext.Operator = context.GetText();

            return base.VisitComparisonOperator(context);
        }

        public override string VisitExpr([NotNull] MailQueryLanguageParser.ExprContext context)
        {
            var isExprWithBrackets = IsExprWithBrackets(context);
            if (isExprWithBrackets)
            {
                // A bracketed expression collects its inner conditions in a new list that starts
                // with an opening bracket.
                contextStack.Push(new List<string>());
                contextStack.Peek().Add("(");
            }
            else
            {
                // An unbracketed expression starts a new ExprContext sharing this run's keyword
                // and value lists; VisitField, VisitComparisonOperator and VisitValue fill it in
                // during the base visit.
                exprContext = new ExprContext(keywordsMap, valuesMap);
            }

            var result = base.VisitExpr(context);
            if (isExprWithBrackets)
            {
                contextStack.Peek().Add(")");
                var conditions = contextStack.Pop();
                // string.Concat adds no separators, so the brackets wrap the inner conditions
                // directly.
                contextStack.Peek().Add(string.Concat(conditions));
            }
            else
            {
                contextStack.Peek().Add(exprContext.ToText());
                // Cleared after rendering so nothing from this expression carries into the next
                // one.
                exprContext = null;
            }
            return result;
        }

        private ExprContext exprContext;

        public override string VisitField([NotNull] FieldContext context)
        {
            exprContext.Field = context.GetText().ToLower();
            return base.VisitField(context);
        }

        /// <summary>
        /// Collects the field, operator and value of one expression and renders them as a single
        /// SQL condition.
        /// </summary>
        private class ExprContext
        {
            private readonly List<FieldValueMap> keywordsMap;

            private readonly List<FieldValueMap> valuesMap;

            public object Value { get; set; }

            /// <summary>
            /// ANY means no field was named; ToText then searches every full-text table.
            /// </summary>
            public string Field { get; set; } = "ANY";

            public string Operator { get; set; } = "=";

            public ExprContext(List<FieldValueMap> keywordsMap, List<FieldValueMap> valuesMap)
            {
                this.keywordsMap = keywordsMap;
                this.valuesMap = valuesMap;
            }

            public string ToText()
            {
                var result = string.Empty;
                var stringValue = GetStringValue();
                // For full-text fields only : and = mean a positive match; any other operator
                // turns the subquery into NOT IN.
                var notPattern = Operator == ":" || Operator == "=" ? string.Empty : "NOT ";
                if (Field != "ANY")
                {
                    // A field missing from the map leaves result as an empty string.
                    if (fieldSearchKeyMap.TryGetValue(Field, out var searchKey) && searchKey != SearchKey.Unsupported)
                    {
                        var fieldToTable = searchKeyTableMap[searchKey];
                        if (!fieldToTable.IsIndex)
                        {
                            // Text values are quoted unless the operator is a single space, which
                            // marks a finished fragment such as a BETWEEN range or flag
                            // expression.
                            var operand = Value is string && Operator != " " ? "'" + stringValue + "'" : stringValue;
                            result = fieldToTable.TableColumn + Operator + operand;
                        }
                        else
                        {
                            result = $"Id {notPattern}IN (SELECT SummaryId FROM {fieldToTable.TableName} WHERE {fieldToTable.TableName} MATCH '{GetMatchPhrase(stringValue)}')";
                        }

                        // Only full-text searches are recorded as keywords; column comparisons are
                        // not.
                        if (fieldToTable.IsIndex)
                        {
                            AddToKeywordMap(Field, stringValue);
                        }
                    }
                }
                else
                {
                    var subqueryResults = new List<string>();
                    // Builds one MATCH subquery for each index table in searchKeyTableMap, seven
                    // in all, joined with OR inside parentheses, so a word without a field matches
                    // any of them.
                    foreach (var (key, fieldToTable) in searchKeyTableMap.Where(x => x.Value.IsIndex))
                    {
                        subqueryResults.Add($"Id {notPattern}IN (SELECT SummaryId FROM {fieldToTable.TableName} WHERE {fieldToTable.TableName} MATCH '{GetMatchPhrase(stringValue)}')");
                    }
                    AddToKeywordMap("ANY", stringValue);
                    result = "(" + string.Join(" OR ", subqueryResults) + ")";
                }

                return result;
            }

            private static string GetMatchPhrase(string stringValue)
            {
                // Strips outer double quotes, doubles any inner ones and wraps the text as a
                // quoted full-text phrase with a trailing * for a prefix match, so hello becomes
                // "hello"*.
                return "\"" + stringValue.Trim('\"').Replace("\"", "\"\"") + "\"*";
            }

            private string GetStringValue()
            {
                string result;
                if (Value is bool)
                {
                    var boolValue = (bool)Value;
                    // The null-conditional comparison treats a null Field as no match rather than
                    // throwing.
                    if (Field?.Equals("hasflag", StringComparison.InvariantCultureIgnoreCase) == true)
                    {
                        // Flag fields differ only in the bit tested: 4 for hasflag and 1 for read.
                        result = GetFlagStringValue(boolValue , 4);
                    }
                    else if (Field?.Equals("read", StringComparison.InvariantCultureIgnoreCase) == true)
                    {
                        result = GetFlagStringValue(boolValue, 1);
                    }
                    else if (Field?.Equals("hasattachment", StringComparison.InvariantCultureIgnoreCase) == true ||
                             Field?.Equals("hasattachments", StringComparison.InvariantCultureIgnoreCase) == true)
                    {
                        result = GetHasAttachmentStringValue(boolValue);
                    }
                    else
                    {
                        throw new NotSupportedException("Field '" + Field + "' is not supported.");
                    }
                }
                else if (Value is int)
                {
                    result = $"{(int)Value}";
                }
                else if (Value is long)
                {
                    var longValue = (long)Value;
                    result = $"{longValue}";
                }
                else if (Value is DateTime)
                {
                    var dateTimeValue = (DateTime)Value;
                    // DateTime values become UTC tick counts, the same unit as the BETWEEN ranges;
                    // ToUniversalTime leaves a value that is already UTC unchanged.
                    result = $"{dateTimeValue.ToUniversalTime().Ticks}";
                }
                else
                {
                    // A single-space operator means the value is already SQL, so it is used
                    // unchanged.
                    if (Operator == " ")
                    {
                        result = ((Value as string) ?? Value?.ToString()) ?? string.Empty;
                    }
                    else
                    {
                        result = ((Value as string) ?? Value?.ToString()) ?? string.Empty;

                        // Escape special characters in the string
                        if (!string.IsNullOrEmpty(result))
                        {
                            // Single quotes are doubled because the value is placed inside a
                            // single-quoted SQL literal or MATCH string.
                            result = result.Replace("'", "''");
                        }
                    }
                }

                return result;
            }

            private string GetFlagStringValue(bool boolValue, int intValue)
            {
                string result;
                if (boolValue)
                {
                    // Sets the flag when the bit is in OriginalFlags or ModifiedFlagsBits, then
                    // clears it if the same bit is set in the upper half of ModifiedFlagsBits,
                    // after masking off the sign bit and shifting right by 16. For bit 1,
                    // OriginalFlags 1 and ModifiedFlagsBits 0x10000 give (1 | 0) & ~1 = 0, so the
                    // message is not counted as read.
                    result = $"((OriginalFlags & {intValue}) | ((ModifiedFlagsBits) & {intValue})) & ~((ModifiedFlagsBits & 0x7FFFFFFF) >> 16) != 0";
                }
                else
                {
                    result = $"((OriginalFlags & {intValue}) | ((ModifiedFlagsBits) & {intValue})) & ~((ModifiedFlagsBits & 0x7FFFFFFF) >> 16) == 0";
                }

                return result;
            }

            private string GetHasAttachmentStringValue(bool boolValue)
            {
                string result;
                if (boolValue)
                {
                    // Used after the AttachmentsCount column and a single-space operator, so true
                    // yields > 0 and false yields = 0.
                    result = "> 0";
                }
                else
                {
                    result = "= 0";
                }

                return result;
            }


            private void AddToKeywordMap(string field, string keyword)
            {
                // Appends to the list shared with the visitor, which Metadata exposes.
                keywordsMap.Add(new FieldValueMap(field, keyword));
            }

            public void AddToValueMap(string field, object value)
            {
                valuesMap.Add(new FieldValueMap(field, value));
            }
        }

        /// <summary>
        /// Determines if the specified context represents an expression enclosed in brackets.
        /// </summary>
        /// <param name="context">The expression context to inspect. This must contain both opening and closing bracket tokens to qualify.</param>
        /// <returns>true if the expression context contains both opening and closing brackets; otherwise, false.</returns>
        private bool IsExprWithBrackets(MailQueryLanguageParser.ExprContext context)
        {
            return context.LEFT_BRACKET() != null && context.RIGHT_BRACKET() != null;
        }
    }
}
