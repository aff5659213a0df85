/*
 * Translates a parsed calendar query tree into one SQLite SELECT of CalendarEvent ids, and records
 * the keywords, values and placeholder parameters it used. Visit seeds a stack of condition lists.
 * Each AND, OR, NOT or bracketed node pushes its own list, visits its children, then joins that
 * list and appends the result to its parent. Each leaf expression gets a fresh ExprContext that
 * VisitField, VisitComparisonOperator and VisitValue fill in, and VisitExpr renders it to SQL.
 * Fields resolve to a search key and then to a full-text index table, a CalendarEvent column or an
 * attendee join; date words and dates become UTC tick ranges.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using OfficeSuite.Mail.QueryLanguage.Utils;

namespace OfficeSuite.Mail.QueryLanguage.Calendar
{
    /// <summary>
    /// The strings that child visits return are passed along but never combined; the SQL is
    /// assembled in contextStack, and only Visit returns it.
    /// </summary>
    public class SqlStringVisitor : CalendarQueryLanguageParserBaseVisitor<string>
    {
        /// <summary>
        /// Binary byte-size multiples: 1024, 1,048,576 and 1,073,741,824.
        /// </summary>
        private const int kbBytes = 1024;
        private const int mbBytes = 1024 * kbBytes;
        private const int gbBytes = 1024 * mbBytes;

        /// <summary>
        /// Lower-case query field names, where several aliases share one key. VisitField
        /// lower-cases its input before lookup, so "Subject" and "subject" both resolve to Subject.
        /// Names mapped to Unsupported are recognised, but ToText produces no SQL for them.
        /// </summary>
        private static Dictionary<string, SearchKey> fieldSearchKeyMap =
            new Dictionary<string, SearchKey>
            {
                { "subject", SearchKey.Subject },
                { "content", SearchKey.Content },
                { "body", SearchKey.Content },
                { "contents", SearchKey.Content },
                { "organizer", SearchKey.Organizer },
                { "from", SearchKey.Organizer },
                { "meetinglocation", SearchKey.MeetingLocation },
                { "location", SearchKey.MeetingLocation },
                { "attendees", SearchKey.Attendees },
                { "to", SearchKey.Attendees },
                { "attachment", SearchKey.Unsupported },
                { "start", SearchKey.Start },
                { "end", SearchKey.End },
                { "datemodified", SearchKey.DateModified },
                { "modified", SearchKey.DateModified },
                { "importance", SearchKey.Importance },
                { "showtimeas", SearchKey.ShowTimeAs },
                { "showas", SearchKey.ShowTimeAs },
                { "meetingstatus", SearchKey.MeetingStatus },
                { "status", SearchKey.MeetingStatus },
                { "isrecurring", SearchKey.IsRecurring },
                { "recurring", SearchKey.IsRecurring },
                { "hasattachment", SearchKey.Unsupported },
                { "hasattachments", SearchKey.Unsupported }
            };

        /// <summary>
        /// Where each key is stored. IndexTableField entries are searched with MATCH on a full-text
        /// table keyed by EventId, CalendarDataTableField entries compare a CalendarEvent column
        /// directly, and the JoinTableField goes through CalendarAttendee. Unsupported has no entry
        /// here, so ToText must check for it before indexing this dictionary.
        /// </summary>
        private static Dictionary<SearchKey, FieldToTableMapping> searchKeyTableMap =
            new Dictionary<SearchKey, FieldToTableMapping>
            {
                { SearchKey.Subject, new IndexTableField("CalendarEventSummaryIndex") },
                { SearchKey.Content, new IndexTableField("CalendarEventDescriptionIndex") },
                { SearchKey.Organizer, new IndexTableField("CalendarEventOrganizerIndex") },
                { SearchKey.MeetingLocation, new IndexTableField("CalendarEventLocationIndex") },
                { SearchKey.Attendees, new IndexTableField("CalendarEventAttendeeIndex") },
                { SearchKey.Start, new CalendarDataTableField("StartDate") },
                { SearchKey.End, new CalendarDataTableField("EndDate") },
                { SearchKey.DateModified, new CalendarDataTableField("ComponentLastModified") },
                { SearchKey.Importance, new CalendarDataTableField("Priority") },
                { SearchKey.ShowTimeAs, new CalendarDataTableField("IntendedTransparency") },
                { SearchKey.MeetingStatus, new JoinTableField("CalendarAttendee", "Address") },
                { SearchKey.IsRecurring, new CalendarDataTableField("RecurrenceType") }
            };

        /// <summary>
        /// Holds the parts of one leaf expression while its children are visited. VisitExpr creates
        /// it and drops it after calling ToText. The defaults "ANY" and "=" apply to a bare term
        /// that has no field or operator.
        /// </summary>
        private class ExprContext
        {
            /// <summary>
            /// Both lists are the visitor's current lists, held by reference, so entries added here
            /// show up in Metadata.
            /// </summary>
            public ExprContext(List<FieldValueMap> keywordsMap, List<FieldValueMap> valuesMap)
            {
                this.keywordsMap = keywordsMap;
                this.valuesMap = valuesMap;
            }

            public string Field { get; set; } = "ANY";
            public string Operator { get; set; } = "=";
            public object Value { get; set; }
            /// <summary>
            /// When set, Value already holds a complete SQL condition, and ToText emits it without
            /// putting the column and operator in front.
            /// </summary>
            public bool IgnoreField { get; set; } = false;
            /// <summary>
            /// Set for plain text values, so that column comparisons use a quoted literal from
            /// GetLiteralValue instead of the raw string.
            /// </summary>
            public bool IsTextValue { get; set; } = false;

            private readonly List<FieldValueMap> keywordsMap;
            private readonly List<FieldValueMap> valuesMap;

            /// <summary>
            /// Renders the condition for this expression. Operators ":" and "=" give a positive
            /// test; any other operator turns index and join lookups into NOT IN. Example: field
            /// "subject" with value it's gives Id IN (SELECT EventId FROM CalendarEventSummaryIndex
            /// WHERE CalendarEventSummaryIndex MATCH '"it''s"*'). The trailing * makes the phrase a
            /// prefix match.
            /// </summary>
            public string ToText()
            {
                var text = string.Empty;

                var stringValue = GetStringValue();
                var operand = IsTextValue ? GetLiteralValue() : stringValue;
                // Only the index and join branches use this prefix; plain column comparisons carry
                // Operator itself.
                var not = Operator == ":" || Operator == "=" ? string.Empty : "NOT ";
                // When the field is unknown or Unsupported, text stays empty and an empty string
                // is added to the enclosing condition list.
                if (Field != "ANY")
                {
                    if (fieldSearchKeyMap.TryGetValue(Field, out var searchKey))
                    {
                        if (searchKey != SearchKey.Unsupported)
                        {
                            var table = searchKeyTableMap[searchKey];
                            if (table.IsIndex)
                            {
                                text = $"Id {not}IN (SELECT EventId FROM {table.TableName} WHERE {table.TableName} MATCH '\"{ToMatchPhrase(stringValue)}\"*')";
                            }
                            else if (table.IsJoin)
                            {
                                if (IgnoreField)
                                {
                                    // Here Value is already a whole WHERE clause for the joined
                                    // table, so only the subquery wrapper is added.
                                    text = $"Id {not}IN (SELECT EventId FROM {table.TableName} WHERE {stringValue})";
                                }
                                else
                                {
                                    // For meeting status the value is the rest of a clause. With
                                    // operator "=" it yields Address="mailto:<guid>" AND
                                    // Role="CHAIR" inside the subquery.
                                    text = $"Id {not}IN (SELECT EventId FROM {table.TableName} WHERE {table.TableColumn}{Operator}{operand})";
                                }
                            }
                            else
                            {
                                if (IgnoreField)
                                {
                                    // For Start and End, stringValue is the interval condition
                                    // from CreateDateIntervalQuery and stands on its own.
                                    text = stringValue ?? "";
                                }
                                else
                                {
                                    // The space operator set by the enum and date visitors joins
                                    // column and fragment. Example: importance high gives
                                    // "Priority" + " " + "BETWEEN 1 AND 4".
                                    text = table.TableColumn + Operator + operand;
                                }
                            }
                            // Only full-text lookups record a keyword.
                            if (table.IsIndex)
                            {
                                AddToKeywordMap(Field, stringValue);
                            }
                        }
                    }

                }
                else
                {
                    // A bare term is searched in every table whose IsIndex is set. The results are
                    // ORed inside parentheses, so an event matches if any of those tables contains
                    // the phrase.
                    var indexTablesKeywordConditions = new List<string>();

                    foreach (var searchKeyTable in searchKeyTableMap.Where(x => x.Value.IsIndex))
                    {
                        var table = searchKeyTable.Value;
                        indexTablesKeywordConditions.Add(
                                $"Id {not}IN (SELECT EventId FROM {table.TableName} WHERE {table.TableName} MATCH '\"{ToMatchPhrase(stringValue)}\"*')");
                    }
                    AddToKeywordMap("ANY", stringValue);
                    text = "(" + string.Join(" OR ", indexTablesKeywordConditions) + ")";
                }

                return text;
            }

            /// <summary>
            /// Renders Value as SQL text according to its runtime type. A bool is allowed only for
            /// the recurring field and becomes "= 1" or "&lt;&gt; 1", which ToText appends to
            /// RecurrenceType. A DateTime becomes UTC ticks, matching the tick-valued date columns.
            /// A bool on any other field, or on an unknown field, throws NotSupportedException.
            /// </summary>
            private string GetStringValue()
            {
                var stringValue = string.Empty;
                switch (Value)
                {
                    case bool boolValue:
                        if (fieldSearchKeyMap.TryGetValue(Field, out var searchKey))
                        {
                            switch (searchKey)
                            {
                                case SearchKey.IsRecurring:
                                    stringValue = boolValue ? "=" : "<>";
                                    stringValue += " 1";
                                    break;
                                default:
                                    throw new NotSupportedException("Field '" + Field + "' is not supported.");
                            }
                        }
                        else
                        {
                            throw new NotSupportedException("Field '" + Field + "' is not supported.");
                        }
                        break;
                    case int intValue:
                        stringValue = intValue.ToString();
                        break;
                    case long longValue:
                        stringValue = longValue.ToString();
                        break;
                    case DateTime dateTimeValue:
                        stringValue = dateTimeValue.ToUniversalTime().Ticks.ToString();
                        break;
                    default:
                        // Operator " " marks a value that is already an SQL fragment (BETWEEN, IN
                        // or an interval query), so its quotes are left alone.
                        if (Operator == " ")
                        {
                            // For between we don't want to wrap in quotes
                            stringValue = Value as string ?? Value?.ToString() ?? string.Empty;
                        }
                        else
                        {
                            stringValue = Value as string ?? Value?.ToString() ?? string.Empty;

                            // sqlite has a special way of representing a single quite 'within a string wrapped with other single quites: use 2 single quotes
                            if (!string.IsNullOrEmpty(stringValue))
                            {
                                stringValue = stringValue.Replace("'", "''");
                            }
                        }
                        break;
                }
                return stringValue;
            }

            /// <summary>
            /// Removes surrounding double quotes and turns inner ones into spaces, so the value
            /// fits inside the "..." phrase of a MATCH expression; "team sync" in quotes becomes
            /// team sync.
            /// </summary>
            private static string ToMatchPhrase(string value)
            {
                return (value ?? string.Empty).Trim('"').Replace("\"", " ");
            }

            /// <summary>
            /// Produces a single-quoted SQL literal. Outer double quotes are trimmed and inner
            /// single quotes are doubled, so O'Hara becomes 'O''Hara'.
            /// </summary>
            private string GetLiteralValue()
            {
                var text = (Value as string ?? Value?.ToString() ?? string.Empty).Trim('"');
                return "'" + text.Replace("'", "''") + "'";
            }

            /// <summary>
            /// Maps true to "&gt; 0" and false to "= 0".
            /// </summary>
            private string GetHasAttachmentStringValue(bool boolValue)
            {
                string stringValue;
                if (boolValue)
                {
                    stringValue = "> 0";
                }
                else
                {
                    stringValue = "= 0";
                }
                return stringValue;
            }


            /// <summary>
            /// Records a full-text keyword with its field ("ANY" for bare terms) in the shared
            /// keyword list.
            /// </summary>
            private void AddToKeywordMap(string field, string keyword)
            {
                keywordsMap.Add(new FieldValueMap(field, keyword));
            }

            /// <summary>
            /// Records a field's parsed value in the shared value list. The visitor calls this for
            /// booleans and enum values.
            /// </summary>
            public void AddToValueMap(string field, object value)
            {
                valuesMap.Add(new FieldValueMap(field, value));
            }
        }

        /// <summary>
        /// Virtual, like Now and Today, so a subclass can fix the week start used when resolving
        /// week-based date words.
        /// </summary>
        protected virtual DayOfWeek FirstDayOfWeek { get; } = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

        /// <summary>
        /// The leaf expression being built. It is null between expressions, so VisitField,
        /// VisitComparisonOperator and VisitValue rely on being reached inside a non-bracketed
        /// VisitExpr.
        /// </summary>
        private ExprContext exprContext;
        const string Unsupported = "UNSUPPORTED";

        // This is a stack of where each context is an element in the stack that represents a list of search conditions either AND-ed or OR-ed
        private Stack<List<string>> contextStack = new Stack<List<string>>();
        /// <summary>
        /// Both lists are replaced at the start of each Visit, so Metadata describes the most
        /// recent translation.
        /// </summary>
        private List<FieldValueMap> keywordsMap = new List<FieldValueMap>();
        private List<FieldValueMap> valuesMap = new List<FieldValueMap>();
        /// <summary>
        /// Maps each placeholder GUID written into a meeting-status condition to the kind of value
        /// it stands for; here that is always SpecialKeywords.Email.
        /// </summary>
        private Dictionary<Guid, SpecialKeywords> parameters = new Dictionary<Guid, SpecialKeywords>();

        /// <summary>
        /// Maps statuses to iCalendar ROLE and PARTSTAT values. Organizer statuses are matched on
        /// Role; the others are matched on ParticipationStatus.
        /// </summary>
        private Dictionary<MeetingStatusEnum, string> meetingStatusMap = new Dictionary<MeetingStatusEnum, string>
        {
            { MeetingStatusEnum.Organized, "CHAIR" },
            { MeetingStatusEnum.Organizer, "CHAIR" },
            { MeetingStatusEnum.Accepted, "ACCEPTED" },
            { MeetingStatusEnum.Tentative, "TENTATIVE" },
            { MeetingStatusEnum.Declined, "DECLINED" },
            { MeetingStatusEnum.NotResponded, "NEEDS-ACTION" },
            { MeetingStatusEnum.PendingResponse, "NEEDS-ACTION" }
        };

        private enum SearchKey
        {
            Subject,
            Content,
            Organizer,
            MeetingLocation,
            Attendees,
            Start,
            End,
            DateModified,
            Importance,
            ShowTimeAs,
            MeetingStatus,
            IsRecurring,
            Unsupported
        }

        /// <summary>
        /// The integer values are what the ShowTimeAs branch compares against IntendedTransparency;
        /// "busy" gives 1 and "free" gives 2.
        /// </summary>
        private enum ShowTimeAsEnum
        {
            Free = 2,
            Tentative = 3,
            Busy = 1,
            OutOfOffice = 4,
            WorkingElsewhere = 5
        }

        /// <summary>
        /// Only the names matter in SQL: GetImportancePeriod turns each one into a Priority range.
        /// </summary>
        private enum ImportanceEnum
        {
            Low = 0,
            Normal = 1,
            High = 2
        }

        /// <summary>
        /// Parsed by name from ENUM tokens; the numeric values never reach the SQL.
        /// </summary>
        private enum MeetingStatusEnum
        {
            Organized = 0,
            Organizer = 1,
            Accepted = 2,
            Tentative = 3,
            Declined = 4,
            NotResponded = 5,
            PendingResponse = 6
        }

        /// <summary>
        /// Source of placeholder ids for meeting-status conditions. Because it can be supplied
        /// through the protected constructor, the generated text can be reproduced exactly.
        /// </summary>
        private readonly Func<Guid> newGuid;

        protected SqlStringVisitor(Func<Guid> newGuid)
        {
            this.newGuid = newGuid;
        }

        public SqlStringVisitor() : this(Guid.NewGuid)
        {
        }

        /// <summary>
        /// Read after Visit returns, to get the keywords, values and placeholder parameters
        /// gathered while translating.
        /// </summary>
        public SqlStringVisitorMetadata Metadata =>
            new SqlStringVisitorMetadata(keywordsMap, valuesMap, parameters);

        /// <summary>
        /// Entry point. The root list must be pushed before visiting, because every child visitor
        /// appends to contextStack.Peek(). Top-level conditions are joined with AND: conditions [A,
        /// B] give "SELECT Id FROM CalendarEvent WHERE A AND B".
        /// </summary>
        public override string Visit(Antlr4.Runtime.Tree.IParseTree tree)
        {
            // Make sure it's a new one
            keywordsMap = new List<FieldValueMap>();
            valuesMap = new List<FieldValueMap>();
            contextStack.Push(new List<string>());
            base.Visit(tree);
            var conditions = contextStack.Pop();
            var finalExpression = string.Join(" AND ", conditions);
            var sb = new StringBuilder(@"SELECT Id FROM CalendarEvent WHERE ");
            sb.Append(finalExpression);

            return sb.ToString();
        }

        public override string VisitErrorNode(Antlr4.Runtime.Tree.IErrorNode node)
        {
            return base.VisitErrorNode(node);
        }

        /// <summary>
        /// The kind of token decides how the value is stored. Dates and enum words become prepared
        /// SQL fragments or DateTimes, and anything unrecognised is stored as raw text with
        /// IsTextValue set.
        /// </summary>
        public override string VisitValue(CalendarQueryLanguageParser.ValueContext context)
        {
            if (context.BOOLEAN() != null)
            {
                var stringValue = context.BOOLEAN().ToString();
                VisitBooleanValue(stringValue);
            }
            else if (context.ENUM() != null)
            {
                // Lower-cased before lookup; the same lower-cased text is what ends up in the
                // value map.
                var stringValue = context.ENUM().ToString().ToLower();
                VisitEnumValue(stringValue);
            }
            else if (context.INT() != null)
            {
            }
            else if (context.DATE() != null)
            {
                VisitDateValue(context.GetText());
            }
            else if (context.DATE_MONTH_YEAR() != null)
            {
                VisitDateMonthYearValue(context.GetText());
            }
            else if (context.DATE_YEAR() != null)
            {
                VisitDateYearValue(context.GetText());
            }
            else if (context.DATE_DAY() != null)
            {
                VisitDateDayValue(context.GetText());
            }
            else
            {
                exprContext.Value = context.GetText();
                exprContext.IsTextValue = true;
            }
            return base.VisitValue(context);
        }

        /// <summary>
        /// "true" or "yes" in any case means true; any other text means false. Operator " " lets
        /// ToText join RecurrenceType directly to "= 1" or "&lt;&gt; 1".
        /// </summary>
        private void VisitBooleanValue(string stringValue)
        {
            exprContext.Operator = " ";
            exprContext.Value = (stringValue?.Equals("true", StringComparison.InvariantCultureIgnoreCase) == true
                || stringValue?.Equals("yes", StringComparison.InvariantCultureIgnoreCase) == true)
                ? true : false;
            exprContext.AddToValueMap(exprContext.Field, exprContext.Value);
        }

        /// <summary>
        /// Clock values are virtual so a subclass can pin the moment that relative date words are
        /// resolved against.
        /// </summary>
        protected virtual DateTime Now => DateTime.Now;
        protected virtual DateTime Today => DateTime.Today;

        /// <summary>
        /// Returns Priority bounds: High gives 1 to 4, Low gives 6 to 9, Normal gives (0, 5). The
        /// caller uses IN for Normal, so Normal matches exactly 0 or 5 rather than the range
        /// between them.
        /// </summary>
        private (int min, int max) GetImportancePeriod(ImportanceEnum importanceEnum)
        {
            int min = 0;
            int max = 5;
            if (importanceEnum == ImportanceEnum.High)
            {
                min = 1;
                max = 4;
            }
            else if (importanceEnum == ImportanceEnum.Low)
            {
                min = 6;
                max = 9;
            }
            return (min, max);
        }

        /// <summary>
        /// Builds an OR of two branches. Non-recurring events are compared directly against [start,
        /// end]. Recurring events must start before end, have Until 0 or after start, and pass the
        /// named SQL function, which checks for an occurrence in the range. For Start both columns
        /// are StartDate with "&lt;=", giving StartDate &lt;= end AND start &lt;= StartDate. Any
        /// key other than Start or End throws InvalidOperationException.
        /// </summary>
        private string CreateDateIntervalQuery(long startTicksUtc, long endTicksUtc, SearchKey searchKey)
        {
            string startDateTargetColumn = null;
            string endDateTargetColumn = null;
            string recurrenceFunction = null;
            string comparisonOperator = null;

            if (searchKey.HasFlag(SearchKey.Start) && searchKey.HasFlag(SearchKey.End))
            {
                startDateTargetColumn = "StartDate";
                endDateTargetColumn = "EndDate";
                recurrenceFunction = "IsRecurrenceBetween";
                comparisonOperator = "<";
            }
            if (searchKey == SearchKey.Start)
            {
                startDateTargetColumn = "StartDate";
                endDateTargetColumn = "StartDate";
                recurrenceFunction = "IsRecurrenceStartBetween";
                comparisonOperator = "<=";
            }
            else if (searchKey == SearchKey.End)
            {
                startDateTargetColumn = "EndDate";
                endDateTargetColumn = "EndDate";
                recurrenceFunction = "IsRecurrenceEndBetween";
                comparisonOperator = "<=";
            }
            else
            {
                throw new InvalidOperationException($"Searchkey {searchKey} not supported for interval queries!");
            }

            //  -- WHERE RecurrenceType <> 1 -- is necessary, if we don't add it, even matching the ORs in this query we can do the following:
            //  take "is:recurring start:ThisMonth",
            //      1. we can be selecting the recurring event that starts this month
            //      2. and any other event that start this month

            // returning ALL dates that you can generate based on the recurrence rule for recurring events
            var query = $@"((
                RecurrenceType <> 1
                AND 
                {startDateTargetColumn} {comparisonOperator} {endTicksUtc}
                AND 
                {startTicksUtc} {comparisonOperator} {endDateTargetColumn}
            ) 
            OR (
                RecurrenceType = 1
                AND
                StartDate < {endTicksUtc}
                AND (
                    Until = 0 
                    OR 
                    Until > {startTicksUtc}
                )
                AND
                {recurrenceFunction}(
                    StartDate,
                    EndDate,
                    StartDateTimeZoneId,
                    EndDateTimeZoneId,
                    Frequency,
                    ByDay,
                    WeekStart,
                    ByMonthDay,
                    ByMonth,
                    RecurrenceInterval,
                    Until,
                    RecurrenceCount,
                    DeletedOcurrences,
                    OverridenRecurrenceIds,
                    {startTicksUtc},
                    {endTicksUtc}
                )
            ))";

            return query;
        }


        /// <summary>
        /// Handles named values. For date fields, the date word becomes a local period around Now
        /// and Today, adjusted to the operator and converted to UTC; an open end stays
        /// DateTime.MaxValue. Start and End get an interval query, and DateModified gets a BETWEEN
        /// fragment. If a parse or lookup fails, Value is left as it was.
        /// </summary>
        private void VisitEnumValue(string stringValue)
        {
            // Spaces are removed so multi-word names parse, for example "out of office" becomes
            // outofoffice and then OutOfOffice, since parsing ignores case.
            string adjustedStringValue = stringValue.Replace(" ", string.Empty);
            if (fieldSearchKeyMap.TryGetValue(exprContext.Field, out var searchKey))
            {
                if (searchKey == SearchKey.Start || searchKey == SearchKey.End || searchKey == SearchKey.DateModified)
                {
                    if (Enum.TryParse(adjustedStringValue, true, out DateEnum dateEnum)
                        && QueryLanguageHelper.OperatorMap.TryGetValue(exprContext.Operator, out var op)
                        && QueryLanguageHelper.DateEnumPeriodMap.TryGetValue(dateEnum, out var period))
                    {
                        (DateTime startDate, DateTime endDate) = QueryLanguageHelper.GetDateEnumPeriod(dateEnum, Now, Today, FirstDayOfWeek);
                        (startDate, endDate) = QueryLanguageHelper.AdjustPeriodToOperator(startDate, endDate, period, op);
                        startDate = startDate.ToUniversalTime();
                        if (endDate != DateTime.MaxValue)
                        {
                            endDate = endDate.ToUniversalTime();
                        }
                        // Operator " " tells GetStringValue and ToText that Value is an SQL
                        // fragment placed straight after the column.
                        exprContext.Operator = " ";
                        if (searchKey == SearchKey.Start || searchKey == SearchKey.End)
                        {
                            exprContext.IgnoreField = true;
                            exprContext.Value = CreateDateIntervalQuery(startDate.Ticks, endDate.Ticks, searchKey);
                        }
                        else
                        {
                            exprContext.Value = $"BETWEEN {startDate.Ticks} AND {endDate.Ticks}";
                        }
                    }
                }
                else if (searchKey == SearchKey.Importance)
                {
                    if (Enum.TryParse(adjustedStringValue, true, out ImportanceEnum importance))
                    {
                        var (min, max) = GetImportancePeriod(importance);
                        exprContext.Operator = " ";
                        // Normal uses IN with its two bounds, not a range.
                        if (importance == ImportanceEnum.Normal)
                        {
                            exprContext.Value = $"IN ({min}, {max})";
                        }
                        else
                        {
                            exprContext.Value = $"BETWEEN {min} AND {max}";
                        }
                    }
                }
                else if (searchKey == SearchKey.ShowTimeAs)
                {
                    if (Enum.TryParse(adjustedStringValue, true, out ShowTimeAsEnum showTimeAs))
                    {
                        // Stored as an int, so it is rendered unquoted with the query's own
                        // operator: "showas=busy" gives IntendedTransparency=1.
                        exprContext.Value = (int)showTimeAs;
                    }
                }
                else if (searchKey == SearchKey.MeetingStatus)
                {
                    if (Enum.TryParse(adjustedStringValue, true, out MeetingStatusEnum meetingStatus))
                    {
                        if (meetingStatusMap.TryGetValue(meetingStatus, out var meetingStatusString))
                        {
                            // Each meeting-status term creates a new GUID, embeds it in a mailto
                            // placeholder and registers it in parameters as SpecialKeywords.Email.
                            var guid = newGuid();
                            parameters.Add(guid, SpecialKeywords.Email);
                            if (meetingStatus == MeetingStatusEnum.Organized || meetingStatus == MeetingStatusEnum.Organizer)
                            {
                                exprContext.Value = $"\"mailto:{guid}\" AND Role=\"{meetingStatusString}\"";
                            }
                            else
                            {
                                var organizerRole = meetingStatusMap[MeetingStatusEnum.Organized];
                                // Statuses other than organizer also require Role<>"CHAIR", so an
                                // attendee row with the CHAIR role never matches accepted,
                                // declined or similar statuses.
                                exprContext.Value = $"\"mailto:{guid}\" AND ParticipationStatus=\"{meetingStatusString}\" AND Role<>\"{organizerRole}\"";
                            }
                        }
                    }
                }
            }
            else 
            {
                // A field missing from fieldSearchKeyMap stops translation with
                // NotSupportedException.
                throw new NotSupportedException("ENUM '" + stringValue + " is not supported.'");
            }

            // The space-stripped text is recorded whether or not a branch above produced SQL.
            exprContext.AddToValueMap(exprContext.Field, adjustedStringValue);
        }

        /// <summary>
        /// Turns a start date and a period length into the expression's value. For Period.Day,
        /// midnight to the next midnight is adjusted to the operator, and then the end is pulled
        /// back one tick. With an operator that OperatorMap does not know, Value becomes the UTC
        /// start DateTime, which GetStringValue renders as ticks under the original operator.
        /// </summary>
        private void VisitDate(DateTime startDate, Period period)
        {
            DateTime endDate = startDate;
            switch (period)
            {
                case Period.Day:
                    endDate = startDate.AddDays(1);
                    break;
                case Period.Week:
                    endDate = startDate.AddDays(7);
                    break;
                case Period.Month:
                    endDate = startDate.AddMonths(1);
                    break;
                case Period.Year:
                    endDate = startDate.AddYears(1);
                    break;
                default:
                    break;
            }
            if (QueryLanguageHelper.OperatorMap.TryGetValue(exprContext.Operator, out var op))
            {
                (startDate, endDate) = QueryLanguageHelper.AdjustPeriodToOperator(startDate, endDate, period, op);
                startDate = startDate.ToUniversalTime();
                if (endDate != DateTime.MaxValue)
                {
                    // This is the final date of the period. Without this adjustment, if it's sharped to next day 00:00, the operator BETWEEN will take next day 00:00 into considerations
                    endDate = endDate.AddTicks(-1).ToUniversalTime();
                }
                exprContext.Operator = " ";

                if (fieldSearchKeyMap.TryGetValue(exprContext.Field, out var searchKey))
                {
                    if (searchKey == SearchKey.Start || searchKey == SearchKey.End)
                    {
                        exprContext.IgnoreField = true;
                        exprContext.Value = CreateDateIntervalQuery(startDate.Ticks, endDate.Ticks, searchKey);
                        return;
                    }
                }

                exprContext.Value = $"BETWEEN {startDate.Ticks} AND {endDate.Ticks}";
            }
            else
            {
                startDate = startDate.ToUniversalTime();
                exprContext.Value = startDate;
            }
        }

        private void VisitDateValue(string stringValue)
        {
            // DateTime.Parse uses the current culture, so the accepted day and month order depends
            // on it.
            var startDate = DateTime.Parse(stringValue);
            VisitDate(startDate, Period.Day);
        }

        private void VisitDateMonthYearValue(string stringValue)
        {
            // Accepts abbreviated or full invariant-culture month names, optionally followed by a
            // two- or four-digit year, with or without a space.
            var format = new[] { "MMM", "MMMM", "MMM yyyy", "MMMyyyy", "MMM yy", "MMMyy", "MMMM yyyy", "MMMMyyyy", "MMMM yy", "MMMMyy" };
            var startDate = DateTime.ParseExact(stringValue, format, CultureInfo.InvariantCulture, DateTimeStyles.None);
            VisitDate(startDate, Period.Month);

        }

        private void VisitDateYearValue(string stringValue)
        {
            // A four-digit year covers that whole year; VisitDate ends it one tick before the next
            // year begins.
            var startDate = DateTime.ParseExact(stringValue, "yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None);
            VisitDate(startDate, Period.Year);
        }

        /// <summary>
        /// Matches the text against invariant full day names first, then abbreviated ones, ignoring
        /// case. The array index equals the DayOfWeek value because both start at Sunday. The date
        /// is resolved from Today through DateUtils.DayOfWeek and searched as a single day.
        /// </summary>
        private void VisitDateDayValue(string stringValue)
        {
            int dayIndex;
            string dayName = CultureInfo.InvariantCulture.DateTimeFormat.DayNames.FirstOrDefault(x => x.Equals(stringValue, StringComparison.InvariantCultureIgnoreCase));
            // Some languages like japanese don't have unique day names, instead they have 何曜日 for all days of the week, so we are going to look for the full name first
            // and if it doesn't exist we check for the abbreviated one 
            if (!string.IsNullOrEmpty(dayName))
            {
                dayIndex = CultureInfo.InvariantCulture.DateTimeFormat.DayNames.ToList().IndexOf(dayName);
            }
            else
            {
                dayName = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedDayNames.FirstOrDefault(x => x.Equals(stringValue, StringComparison.InvariantCultureIgnoreCase));
                dayIndex = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedDayNames.ToList().IndexOf(dayName);
            }
            var dayOfWeek = (DayOfWeek)dayIndex;
            var startDate = DateUtils.DayOfWeek(Today, dayOfWeek);
            VisitDate(startDate, Period.Day);
        }

        /// <summary>
        /// Conditions from the children collect in a fresh list, are joined with AND, and are
        /// appended to the parent list as one entry.
        /// </summary>
        public override string VisitSearchConditionAnd(CalendarQueryLanguageParser.SearchConditionAndContext context)
        {
            contextStack.Push(new List<string>());
            var result = base.VisitSearchConditionAnd(context);

            var conditions = contextStack.Pop();
            var finalExpression = string.Join(" AND ", conditions);
            contextStack.Peek().Add(finalExpression);

            return result;
        }

        /// <summary>
        /// Same as the AND group, but the children are joined with OR. No parentheses are added
        /// here; grouping comes from bracketed expressions.
        /// </summary>
        public override string VisitSearchCondition(CalendarQueryLanguageParser.SearchConditionContext context)
        {
            contextStack.Push(new List<string>());
            var result = base.VisitSearchCondition(context);

            var conditions = contextStack.Pop();
            var finalExpression = string.Join(" OR ", conditions);
            contextStack.Peek().Add(finalExpression);

            return result;
        }

        /// <summary>
        /// A list is pushed only when a NOT token is present. The child must leave exactly one
        /// condition, which is prefixed with " NOT " and moved to the parent; any other count
        /// throws.
        /// </summary>
        public override string VisitSearchConditionNot(CalendarQueryLanguageParser.SearchConditionNotContext context)
        {
            if (context.NOT() != null)
            {
                contextStack.Push(new List<string>());
            }
            var result = base.VisitSearchConditionNot(context);
            if (context.NOT() != null)
            {
                if (contextStack.Peek().Count == 1)
                {
                    var conditions = contextStack.Pop();
                    contextStack.Peek().Add(" NOT " + conditions.First());
                }
                else
                {
                    throw new Exception($"{contextStack} must have only one element when exiting VisitSearchConditionNot.");
                }
            }

            return result;
        }

        /// <summary>
        /// The operator text is taken as written. ToText treats only ":" and "=" as positive, and
        /// VisitDate and VisitEnumValue look it up in OperatorMap.
        /// </summary>
        public override string VisitComparisonOperator(CalendarQueryLanguageParser.ComparisonOperatorContext context)
        {
            exprContext.Operator = context.GetText();
            return base.VisitComparisonOperator(context);
        }


        /// <summary>
        /// A bracketed expression collects "(", the inner conditions and ")" in its own list and
        /// concatenates them without separators, so inner A becomes "(A)". Any other expression is
        /// a leaf: a fresh ExprContext is filled by the child visits, and its ToText result is
        /// added to the current list.
        /// </summary>
        public override string VisitExpr(CalendarQueryLanguageParser.ExprContext context)
        {
            bool hasBrackets = IsExprWithBrackets(context);
            if (hasBrackets)
            {
                contextStack.Push(new List<string>());
                contextStack.Peek().Add("(");
            }
            else
            {
                exprContext = new ExprContext(keywordsMap, valuesMap);
            }
            var result = base.VisitExpr(context);
            if (hasBrackets)
            {
                contextStack.Peek().Add(")");
                var conditions = contextStack.Pop();
                contextStack.Peek().Add(string.Join("", conditions));
            }
            else
            {
                contextStack.Peek().Add(exprContext.ToText());
                exprContext = null;
            }
            return result;
        }

        /// <summary>
        /// Lower-cased so the lookups in fieldSearchKeyMap match.
        /// </summary>
        public override string VisitField(CalendarQueryLanguageParser.FieldContext context)
        {
            exprContext.Field = context.GetText().ToLower();
            return base.VisitField(context);
        }
        private bool IsExprWithBrackets(CalendarQueryLanguageParser.ExprContext context)
        {
            return context.LEFT_BRACKET() != null && context.RIGHT_BRACKET() != null;
        }

        /// <summary>
        /// A column read directly from the CalendarEvent table, with no join or full-text index.
        /// </summary>
        private class CalendarDataTableField : DataTableField
        {
            public CalendarDataTableField(string columnName) : base("CalendarEvent", columnName)
            {
            }
        }
    }
}
