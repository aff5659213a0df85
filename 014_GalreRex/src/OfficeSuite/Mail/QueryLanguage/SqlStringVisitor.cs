/*
 * Translates a parsed mail query tree into one SQL SELECT over MailMessageSummary that returns the
 * Id of each matching message. Visit resets the keyword and value maps, pushes a root fragment
 * list and walks the tree. For each leaf expression, VisitExpr creates a fresh ExprContext, and
 * the field, operator and value visitors fill it in before ToText renders it as one SQL condition.
 * Condition, AND, NOT and bracketed nodes push their own fragment lists onto contextStack and, on
 * exit, join them into one string added to the list beneath, so the stack mirrors the query's
 * nesting. Text fields become MATCH subqueries on per-field index tables, and other fields become
 * column comparisons. Searched keywords and boolean or relative-date values are collected along
 * the way and exposed through Metadata.
 */
using Antlr4.Runtime.Misc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
namespace OfficeSuite.Mail.QueryLanguage;

/// <summary>
/// The SQL text is assembled in contextStack rather than from the strings returned by child visits;
/// only Visit returns the finished statement.
/// </summary>
public class SqlStringVisitor : MailQueryLanguageParserBaseVisitor<string>
{
    /// <summary>
    /// Holds the field, operator and value of one leaf comparison while its children are visited,
    /// then renders them to SQL. It writes keywords and values into the dictionaries passed in,
    /// which are the visitor's maps for the current Visit.
    /// </summary>
    private class ExprContext(
      Dictionary<string, List<string>> keywordsMap,
      Dictionary<string, List<object>> valuesMap)
    {
        private readonly Dictionary<string, List<string>> keywordsMap = keywordsMap;
        private readonly Dictionary<string, List<object>> valuesMap = valuesMap;

        /// <summary>
        /// Stays ANY when no field node is visited for the expression, which makes ToText search
        /// every index table.
        /// </summary>
        public string Field { get; set; } = "ANY";

        /// <summary>
        /// Used when no comparison operator is visited. Value visitors replace it with a single
        /// space when Value already holds a complete SQL fragment, such as BETWEEN a AND b or a
        /// flag test, so ToText joins the column and the fragment with a space.
        /// </summary>
        public string Operator { get; set; } = "=";

        /// <summary>
        /// Null until a value visitor sets it; it may hold a bool, int, long, DateTime or string,
        /// and GetStringValue dispatches on that runtime type.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// For a named field, an unknown name makes the fieldToTableMap indexer throw
        /// KeyNotFoundException. Index fields give an Id IN subquery and the others give column,
        /// operator and value concatenated. Example: from:alice gives Id IN (SELECT SummaryId FROM
        /// MailMessageSenderIndex WHERE MailMessageSenderIndex MATCH '"alice"*'), and
        /// messagesize&gt;2048 gives Size&gt;2048.
        /// </summary>
        public string ToText()
        {
            var stringValue = GetStringValue();
            // Only ':' and '=' count as positive for the subqueries. Every other operator,
            // including the single-space marker, puts NOT before IN.
            var emptyOrNot = Operator == ":" || Operator == "=" ? string.Empty : "NOT ";
            string str;
            if (Field != "ANY")
            {
                var mapping = fieldToTableMap[Field];
                // The MATCH form strips surrounding double quotes from the value, wraps it in
                // double quotes, appends a trailing * and uses the table name as the MATCH target.
                str = !mapping.IsIndexTable ? string.Format("{0}{1}{2}", mapping.TableColumn, Operator, stringValue) : string.Format("Id {0}IN (SELECT SummaryId FROM {1} WHERE {2} MATCH '\"{3}\"*')", emptyOrNot, mapping.TableName, mapping.TableName, stringValue.Trim(['"']));
                if (mapping.IsIndexTable)
                    AddToKeywordMapIfNeeded(Field, stringValue);
            }
            else
            {
                var collection = new List<string>();
                // With no field, the term is searched in each mapping flagged IsIndexTable (the
                // seven text-index tables), and the subqueries are ORed inside one pair of
                // parentheses.
                foreach (var keyValuePair in fieldToTableMap.Where(x => x.Value.IsIndexTable))
                {
                    var field = keyValuePair.Value;
                    collection.Add(string.Format("Id {0}IN (SELECT SummaryId FROM {1} WHERE {2} MATCH '\"{3}\"*')", emptyOrNot, field.TableName, field.TableName, stringValue.Trim(['"'])));
                }
                // The keyword is recorded once under ANY rather than once per table.
                AddToKeywordMapIfNeeded("ANY", stringValue);
                str = string.Format("({0})", string.Join(" OR ", (IEnumerable<string>)collection));
            }
            return str;
        }

        /// <summary>
        /// Renders Value as the right-hand side of the comparison. Booleans become flag or
        /// attachment-count fragments, integers their decimal text, DateTime its UTC tick count,
        /// and anything else its string form.
        /// </summary>
        private string GetStringValue()
        {
            var stringValue1 = string.Empty;
            var val = Value;
            switch (val)
            {
                case bool boolValue:
                    // A boolean is accepted only for hasflag, read, hasattachment and
                    // hasattachments; any other field throws NotSupportedException. hasflag tests
                    // bit 4 and read tests bit 1 of the flag expression.
                    if (Field?.Equals("hasflag", StringComparison.InvariantCultureIgnoreCase) ?? false)
                        stringValue1 = GetFlagStringValue(boolValue, 4);
                    else if (Field?.Equals("read", StringComparison.InvariantCultureIgnoreCase) ?? false)
                        stringValue1 = GetFlagStringValue(boolValue, 1);
                    else if ((Field?.Equals("hasattachment", StringComparison.InvariantCultureIgnoreCase) ?? false) || (Field?.Equals("hasattachments", StringComparison.InvariantCultureIgnoreCase) ?? false))
                        stringValue1 = GetHasAttachmentStringValue(boolValue);
                    else
                        throw new NotSupportedException($"Field '{Field}' is not supported.");
                    break;
                case int intValue:
                    stringValue1 = intValue.ToString();
                    break;
                case long longValue:
                    stringValue1 = longValue.ToString();
                    break;
                case DateTime dateTimeValue:
                    // Dates are compared as UTC ticks, the same unit the date visitors write into
                    // BETWEEN fragments; a local DateTime is shifted to UTC before its Ticks are
                    // printed.
                    stringValue1 = dateTimeValue.ToUniversalTime().Ticks.ToString();
                    break;
                default:
                    // A single-space operator marks Value as an SQL fragment built by this class,
                    // so it is inserted as is, without quote doubling.
                    if (Operator == " ")
                    {
                        stringValue1 = Value as string ?? Value?.ToString() ?? string.Empty;
                        break;
                    }
                    else
                    {
                        var stringValue2 = Value as string ?? Value?.ToString() ?? string.Empty;
                        if (!string.IsNullOrEmpty(stringValue2))
                        {
                            // Other text values have each single quote doubled, the form SQL uses
                            // for a quote inside a literal. A null Value becomes the empty string.
                            stringValue2 = stringValue2.Replace("'", "''");
                        }
                        stringValue1 = stringValue2;
                        break;
                    }
            }
            return stringValue1;
        }

        /// <summary>
        /// Builds a whole boolean test rather than a value. The bit is taken from OriginalFlags or
        /// ModifiedFlagsBits, then ANDed with the complement of ModifiedFlagsBits (masked to 31
        /// bits) shifted right by 16, and compared with zero. Example: (true, 4) yields
        /// ((OriginalFlags &amp; 4) | ((ModifiedFlagsBits) &amp; 4)) &amp; ~((ModifiedFlagsBits
        /// &amp; 0x7FFFFFFF) &gt;&gt; 16) != 0.
        /// </summary>
        private string GetFlagStringValue(bool boolValue, int intValue) => boolValue ? string.Format("((OriginalFlags & {0}) | ((ModifiedFlagsBits) & {1})) & ~((ModifiedFlagsBits & 0x7FFFFFFF) >> 16) != 0", intValue, intValue) : string.Format("((OriginalFlags & {0}) | ((ModifiedFlagsBits) & {1})) & ~((ModifiedFlagsBits & 0x7FFFFFFF) >> 16) == 0", intValue, intValue);

        /// <summary>
        /// Pairs with the AttachmentsCountCache column, so hasattachment:true renders as
        /// AttachmentsCountCache &gt; 0.
        /// </summary>
        private string GetHasAttachmentStringValue(bool boolValue) => boolValue ? "> 0" : "= 0";

        /// <summary>
        /// Appends rather than replaces, so every term searched for a field is kept, duplicates
        /// included.
        /// </summary>
        private void AddToKeywordMapIfNeeded(string field, string keyword)
        {
            if (!keywordsMap.ContainsKey(field))
                keywordsMap.Add(field, []);
            keywordsMap[field].Add(keyword);
        }

        /// <summary>
        /// Keeps the same append-only list per field as the keyword map; the boolean and
        /// relative-date visitors call it.
        /// </summary>
        public void AddToValueMap(string field, object value)
        {
            if (!valuesMap.ContainsKey(field))
                valuesMap.Add(field, []);
            valuesMap[field].Add(value);
        }
    }

    /// <summary>
    /// Maps lower-case query field names to storage. Entries with IsIndexTable are searched through
    /// MATCH subqueries returning SummaryId, and the rest name a MailMessageSummary column compared
    /// directly. date, received and sent share UtcDate. hasflag and read have an empty column
    /// because their boolean value renders the whole condition.
    /// </summary>
    private static Dictionary<string, FieldToTableMapping> fieldToTableMap = new Dictionary<string, FieldToTableMapping>()
    {
        {
            "subject", new FieldToTableMapping()
            {
                TableName = "MailMessageSubjectIndex",
                TableColumn = "Content",
                IsIndexTable = true
            }
        },
        {
            "content", new FieldToTableMapping()
            {
                TableName = "MailMessagePartContentIndex",
                TableColumn = "Content",
                IsIndexTable = true
            }
        },
        {
            "attachment", new FieldToTableMapping()
            {
                TableName = "MailMessagePartFileNameIndex",
                TableColumn = "Content",
                IsIndexTable = true
            }
        },
        {
            "from", new FieldToTableMapping()
            {
                TableName = "MailMessageSenderIndex",
                TableColumn = "Content",
                IsIndexTable = true
            }
        },
        {
            "to", new FieldToTableMapping()
            {
                TableName = "MailMessageToIndex",
                TableColumn = "Content",
                IsIndexTable = true
            }
        },
        {
            "cc", new FieldToTableMapping()
            {
                TableName = "MailMessageCcIndex",
                TableColumn = "Content",
                IsIndexTable = true
            }
        },
        {
            "bcc", new FieldToTableMapping()
            {
                TableName = "MailMessageBccIndex",
                TableColumn = "Content",
                IsIndexTable = true
            }
        },
        {
            "date", new FieldToTableMapping()
            {
                TableName = "MailMessageSummary",
                TableColumn = "UtcDate"
            }
        },
        {
            "messagesize", new FieldToTableMapping()
            {
                TableName = "MailMessageSummary",
                TableColumn = "Size"
            }
        },
        {
            "importance", new FieldToTableMapping()
            {
                TableName = "MailMessageSummary",
                TableColumn = "Importance"
            }
        },
        {
            "hasattachment", new FieldToTableMapping()
            {
                TableName = "MailMessageSummary",
                TableColumn = "AttachmentsCountCache"
            }
        },
        {
            "hasattachments", new FieldToTableMapping()
            {
                TableName = "MailMessageSummary",
                TableColumn = "AttachmentsCountCache"
            }
        },
        {
            "received", new FieldToTableMapping()
            {
                TableName = "MailMessageSummary",
                TableColumn = "UtcDate"
            }
        },
        {
            "hasflag", new FieldToTableMapping()
            {
                TableName = "MailMessageSummary",
                TableColumn = ""
            }
        },
        {
            "sent", new FieldToTableMapping()
            {
                TableName = "MailMessageSummary",
                TableColumn = "UtcDate"
            }
        },
        {
            "read", new FieldToTableMapping()
            {
                TableName = "MailMessageSummary",
                TableColumn = ""
            }
        }
    };

    /// <summary>
    /// Built on each read from the maps of the most recent Visit. The outer dictionaries are new,
    /// and each list is exposed through AsEnumerable.
    /// </summary>
    public SqlStringVisitorMetadata Metadata => new SqlStringVisitorMetadata(keywordsMap.ToDictionary(x => x.Key, x => x.Value.AsEnumerable()), valuesMap.ToDictionary(x => x.Key, x => x.Value.AsEnumerable()));

    /// <summary>
    /// Holds one fragment list per open nesting level. The bottom list belongs to Visit, and each
    /// higher list is popped, joined and added to the list beneath it.
    /// </summary>
    private Stack<List<string>> contextStack = new Stack<List<string>>();
    /// <summary>
    /// Byte multipliers for size units; VisitFileSizeValue writes the same values as literals.
    /// </summary>
    private const int kbBytes = 1024;
    private const int mbBytes = 1048576;
    private const int gbBytes = 1073741824;
    /// <summary>
    /// The leaf expression being built. VisitExpr sets it for non-bracketed expressions and resets
    /// it to null after its SQL is emitted, so the field, operator and value visitors find it null
    /// outside a leaf.
    /// </summary>
    private SqlStringVisitor.ExprContext exprContext;
    /// <summary>
    /// Replaced at the start of every Visit, so metadata reflects only the last query; each
    /// ExprContext receives the current references.
    /// </summary>
    private Dictionary<string, List<string>> keywordsMap = new Dictionary<string, List<string>>();
    private Dictionary<string, List<object>> valuesMap = new Dictionary<string, List<object>>();

    public SqlStringVisitor()
    {
    }

    /// <summary>
    /// Resets the metadata maps, walks the tree into a fresh root list, then ANDs the top-level
    /// fragments. Example: fragments A and B give SELECT Id FROM MailMessageSummary WHERE A AND B.
    /// If no fragment is produced, nothing follows WHERE.
    /// </summary>
    public override string Visit([NotNull] Antlr4.Runtime.Tree.IParseTree tree)
    {
        keywordsMap = new Dictionary<string, List<string>>();
        valuesMap = new Dictionary<string, List<object>>();
        // Must come before base.Visit, because every composite visitor adds its joined result to
        // the list beneath its own.
        contextStack.Push(new List<string>());
        base.Visit(tree);
        var collection = contextStack.Pop();
        var str = string.Join(" AND ", (IEnumerable<string>)collection);
        var builder = new StringBuilder("SELECT Id FROM MailMessageSummary WHERE ");
        builder.Append(str);
        return builder.ToString();
    }

    public override string VisitErrorNode([NotNull] Antlr4.Runtime.Tree.IErrorNode node) => base.VisitErrorNode(node);

    /// <summary>
    /// Converts the value token by its type and stores the result in exprContext.Value. INT becomes
    /// a long, sizes become byte counts, and dates become UTC times or BETWEEN fragments. Any other
    /// token is kept as its raw text, quotes included.
    /// </summary>
    public override string VisitValue([NotNull] MailQueryLanguageParser.ValueContext context)
    {
        if (context.BOOLEAN() != null)
        {
            var stringValue = context.BOOLEAN().ToString();
            VisitBooleanValue(stringValue);
        }
        else if (context.ENUM() != null)
        {
            var stringValue = context.ENUM().ToString().ToLower();
            VisitEnumValue(stringValue);
        }
        else if (context.INT() != null)
        {
            // Parsed with the invariant culture; a number outside the long range makes long.Parse
            // throw OverflowException.
            exprContext.Value = long.Parse(context.INT().GetText(), CultureInfo.InvariantCulture);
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
            // Raw text, surrounding double quotes included. ToText strips them only in the MATCH
            // form, and GetStringValue doubles single quotes.
            exprContext.Value = context.GetText();
        }
        return base.VisitValue(context);
    }

    /// <summary>
    /// Only true and yes, in any case, give true; every other token gives false. The operator
    /// becomes the single-space marker so the flag or count fragment follows the column.
    /// </summary>
    private void VisitBooleanValue(string stringValue)
    {
        exprContext.Operator = " ";
        exprContext.Value = !(stringValue?.Equals("true", StringComparison.InvariantCultureIgnoreCase) == true) && !(stringValue?.Equals("yes", StringComparison.InvariantCultureIgnoreCase) == true) ? false : true;
        exprContext.AddToValueMap(exprContext.Field, exprContext.Value);
    }

    /// <summary>
    /// Relative-date names become BETWEEN ranges of UTC ticks covering the whole period, size names
    /// become byte ranges, and importance names become 0, 1 or 2 compared with the visited
    /// operator. Spaces are removed before multi-word names are compared, so last week and lastweek
    /// reach the same branch. Only date names are recorded in the value map, and unknown names
    /// throw NotSupportedException.
    /// </summary>
    private void VisitEnumValue(string stringValue)
    {
        if (stringValue.Replace(" ", "") == "lastweek")
        {
            // Example: with Monday as the first day and today a Thursday, StartOfWeek gives this
            // Monday at midnight. Seven days back is the previous Monday, and the end bound adds
            // seven days less one tick, ending at the last tick of the previous Sunday.
            var dateTime = DateUtils.StartOfWeek(DateTime.Today);
            var universalTime = dateTime.AddDays(-7.0).ToUniversalTime();
            dateTime = universalTime.AddDays(7.0).AddTicks(-1L);
            var endDateTime = dateTime.ToUniversalTime();
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)universalTime.Ticks, (object)endDateTime.Ticks);
            exprContext.AddToValueMap(exprContext.Field, "lastweek");
        }
        else if (stringValue.Replace(" ", "") == "thisweek")
        {
            var dateTime = DateUtils.StartOfWeek(DateTime.Today);
            var universalTime = dateTime.ToUniversalTime();
            dateTime = universalTime.AddDays(7.0).AddTicks(-1L);
            var endDateTime = dateTime.ToUniversalTime();
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)universalTime.Ticks, (object)endDateTime.Ticks);
            exprContext.AddToValueMap(exprContext.Field, "thisweek");
        }
        else if (stringValue.Replace(" ", "") == "lastmonth")
        {
            // AddMonths(-1) handles the year change: in January it gives December of the previous
            // year. The range runs from that month's first day to one tick before the next month's
            // first day.
            var dateTime = DateTime.Now;
            dateTime = dateTime.AddMonths(-1);
            DateTime date = new DateTime(dateTime.Year, dateTime.Month, 1);
            var universalTime1 = date.ToUniversalTime();
            dateTime = universalTime1.AddMonths(1).AddTicks(-1L);
            var universalTime2 = dateTime.ToUniversalTime();
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)universalTime1.Ticks, (object)universalTime2.Ticks);
            exprContext.AddToValueMap(exprContext.Field, "lastmonth");
        }
        else if (stringValue.Replace(" ", "") == "thismonth")
        {
            var dateTime = DateTime.Now;
            var date = new DateTime(dateTime.Year, dateTime.Month, 1);
            var universalTime3 = date.ToUniversalTime();
            dateTime = universalTime3.AddMonths(1).AddTicks(-1L);
            var universalTime4 = dateTime.ToUniversalTime();
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)universalTime3.Ticks, (object)universalTime4.Ticks);
            exprContext.AddToValueMap(exprContext.Field, "thismonth");
        }
        else if (stringValue.Replace(" ", "") == "lastyear")
        {
            var dateTime = DateTime.Now;
            // January 1 of the previous year is the start; adding one year and subtracting one
            // tick gives the last tick of December 31.
            dateTime = new DateTime(dateTime.Year - 1, 1, 1);
            DateTime date = dateTime.ToUniversalTime();
            dateTime = date.AddYears(1);
            var weekEndTime = dateTime.AddTicks(-1L);
            var universalTime = weekEndTime.ToUniversalTime();
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)date.Ticks, (object)universalTime.Ticks);
            exprContext.AddToValueMap(exprContext.Field, "lastyear");
        }
        else if (stringValue.Replace(" ", "") == "thisyear")
        {
            var dateTime = DateTime.Now;
            dateTime = new DateTime(dateTime.Year, 1, 1);
            DateTime date = dateTime.ToUniversalTime();
            dateTime = date.AddYears(1);
            var weekEndTime = dateTime.AddTicks(-1L);
            var universalTime5 = date;
            var universalTime6 = weekEndTime.ToUniversalTime();
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)universalTime5.Ticks, (object)universalTime6.Ticks);
            exprContext.AddToValueMap(exprContext.Field, "thisyear");
        }
        else if (stringValue == "today")
        {
            // today and yesterday are compared without removing spaces. Each range runs from local
            // midnight, converted to UTC, to one tick before the next midnight.
            var dateTime = DateTime.Today;
            var universalTime = dateTime.ToUniversalTime();
            dateTime = universalTime.AddDays(1.0).AddTicks(-1L);
            var endDateTime = dateTime.ToUniversalTime();
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)universalTime.Ticks, (object)endDateTime.Ticks);
            exprContext.AddToValueMap(exprContext.Field, "today");
        }
        else if (stringValue == "yesterday")
        {
            var dateTime = DateTime.Today;
            dateTime = dateTime.AddDays(-1.0);
            DateTime startDateTime1 = dateTime.ToUniversalTime();
            dateTime = startDateTime1.AddDays(1.0);
            dateTime = dateTime.AddTicks(-1L);
            var endDateTime = dateTime.ToUniversalTime();
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)startDateTime1.Ticks, (object)endDateTime.Ticks);
            exprContext.AddToValueMap(exprContext.Field, "yesterday");
        }
        else if (stringValue == "tiny")
        {
            // Size bands are inclusive byte ranges that meet without overlap: tiny is 0 to 10240
            // (10 × 1024), and small starts at 10241.
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)0, (object)10240);
        }
        else if (stringValue == "small")
        {
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)10241, (object)25600);
        }
        else if (stringValue == "medium")
        {
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)25601, (object)1048576);
        }
        else if (stringValue == "large")
        {
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)1048577, (object)5242880);
        }
        else if (stringValue.Replace(" ", "") == "verylarge")
        {
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)5242881, (object)10485760);
        }
        else if (stringValue == "huge")
        {
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)10485761, (object)26214400);
        }
        else if (stringValue == "enormous")
        {
            exprContext.Operator = " ";
            // The open-ended top band uses ulong.MaxValue as its upper bound, written out as
            // decimal text.
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)26214401, (object)ulong.MaxValue);
        }
        else if (stringValue == "low")
        {
            // Importance keeps the visited operator, so importance=high renders as Importance=2.
            exprContext.Value = 0;
        }
        else if (stringValue == "normal")
        {
            exprContext.Value = 1;
        }
        else if (stringValue == "high")
        {
            exprContext.Value = 2;
        }
        else
            throw new NotSupportedException("ENUM '" + stringValue + " is not supported.'");
    }

    /// <summary>
    /// Unit suffixes are checked as kb, mb and gb before plain b. The order matters because each
    /// longer suffix also contains b. Example: 10kb drops two characters, parses 10 and stores 10 ×
    /// 1024 = 10240 as a long.
    /// </summary>
    private void VisitFileSizeValue(string stringValue)
    {
        if (StringUtils.ContainsIgnoreCase(stringValue, "kb"))
        {
            int result;
            if (int.TryParse(stringValue.Substring(0, stringValue.Length - 2), out result))
                exprContext.Value = (long)result * 1024;
        }
        else if (StringUtils.ContainsIgnoreCase(stringValue, "mb"))
        {
            int result;
            if (int.TryParse(stringValue.Substring(0, stringValue.Length - 2), out result))
                exprContext.Value = (long)result * 1048576;
        }
        else if (StringUtils.ContainsIgnoreCase(stringValue, "gb"))
        {
            int result;
            if (int.TryParse(stringValue.Substring(0, stringValue.Length - 2), out result))
                exprContext.Value = (long)result * 1073741824;
        }
        else if (StringUtils.ContainsIgnoreCase(stringValue, "b"))
        {
            // A bare b suffix drops one character, and a number without a suffix is taken as
            // bytes; both store an int rather than a long.
            int result;
            if (int.TryParse(stringValue.Substring(0, stringValue.Length - 1), out result))
                exprContext.Value = result;
        }
        else
        {
            int result;
            if (int.TryParse(stringValue, out result))
                exprContext.Value = result;
        }
        // When no branch parsed a number, Value stays unset and FormatException is thrown.
        if (exprContext.Value == null)
            throw new FormatException();
    }

    /// <summary>
    /// Converts a day to UTC bounds according to the operator already stored in exprContext. &gt;
    /// and &lt;= compare against the day's last tick, = becomes a BETWEEN over the whole day, and
    /// any other operator compares against its first tick. Example: date&gt;2021-03-05 excludes all
    /// of 5 March, and date&lt;=2021-03-05 includes it.
    /// </summary>
    private void VisitDateValue(string stringValue)
    {
        // DateTime.Parse uses the current culture, and the parsed time is treated as local when
        // converted to UTC.
        var universalTime = DateTime.Parse(stringValue).ToUniversalTime();
        if (exprContext.Operator == ">")
        {
            var dateTime = universalTime.AddDays(1.0);
            universalTime = dateTime.AddTicks(-1L);
            exprContext.Value = universalTime;
        }
        else if (exprContext.Operator == "<=")
        {
            var dateTime = universalTime.AddDays(1.0);
            universalTime = dateTime.AddTicks(-1L);
            exprContext.Value = universalTime;
        }
        else if (exprContext.Operator == "=")
        {
            var universalTime1 = universalTime;
            var dateTime = universalTime1.AddDays(1.0);
            var universalTime2 = dateTime.AddTicks(-1L);
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)universalTime1.Ticks, (object)universalTime2.Ticks);
        }
        else
            exprContext.Value = universalTime;
    }

    /// <summary>
    /// Applies the same operator rules as VisitDateValue, with a month as the period. Formats
    /// without a year take the current year, as ParseExact does. Example: Mar 2021 with = becomes
    /// BETWEEN the ticks of 1 March 2021 and one tick before 1 April 2021.
    /// </summary>
    private void VisitDateMonthYearValue(string stringValue)
    {
        var universalTime = DateTime.ParseExact(stringValue, new string[10]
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
        }, (IFormatProvider)CultureInfo.InvariantCulture, DateTimeStyles.None).ToUniversalTime();
        if (exprContext.Operator == ">")
        {
            var dateTime = universalTime.AddMonths(1);
            universalTime = dateTime.AddTicks(-1L);
            exprContext.Value = universalTime;
        }
        else if (exprContext.Operator == "<=")
        {
            var dateTime = universalTime.AddMonths(1);
            universalTime = dateTime.AddTicks(-1L);
            exprContext.Value = universalTime;
        }
        else if (exprContext.Operator == "=")
        {
            var universalTime1 = universalTime;
            var dateTime = universalTime1.AddMonths(1);
            var universalTime2 = dateTime.AddTicks(-1L);
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)universalTime1.Ticks, (object)universalTime2.Ticks);
        }
        else
            exprContext.Value = universalTime;
    }

    /// <summary>
    /// Applies the same operator rules with a whole year as the period; 2020 with &gt; compares
    /// against the last tick of 2020.
    /// </summary>
    private void VisitDateYearValue(string stringValue)
    {
        var universalTime = DateTime.ParseExact(stringValue, "yyyy", (IFormatProvider)CultureInfo.InvariantCulture, DateTimeStyles.None).ToUniversalTime();
        if (exprContext.Operator == ">")
        {
            var dateTime = universalTime.AddYears(1);
            universalTime = dateTime.AddTicks(-1L);
            exprContext.Value = universalTime;
        }
        else if (exprContext.Operator == "<=")
        {
            var dateTime = universalTime.AddYears(1);
            universalTime = dateTime.AddTicks(-1L);
            exprContext.Value = universalTime;
        }
        else if (exprContext.Operator == "=")
        {
            var universalTime1 = universalTime;
            var dateTime = universalTime1.AddYears(1);
            var universalTime2 = dateTime.AddTicks(-1L);
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)universalTime1.Ticks, (object)universalTime2.Ticks);
        }
        else
            exprContext.Value = universalTime;
    }

    /// <summary>
    /// Resolves a full or abbreviated weekday name in the invariant culture to a date in the
    /// current week, then applies the same operator rules with one day as the period.
    /// </summary>
    private void VisitDateDayValue(string stringValue)
    {
        var str = CultureInfo.InvariantCulture.DateTimeFormat.DayNames.FirstOrDefault(x => x.Equals(stringValue, StringComparison.InvariantCultureIgnoreCase));
        int dayIndex;
        if (!string.IsNullOrEmpty(str))
        {
            // The invariant DayNames list starts at Sunday, as DayOfWeek does, so the index casts
            // directly to the enum.
            dayIndex = CultureInfo.InvariantCulture.DateTimeFormat.DayNames.ToList().IndexOf(str);
        }
        else
        {
            str = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedDayNames.FirstOrDefault(x => x.Equals(stringValue, StringComparison.InvariantCultureIgnoreCase));
            // If neither list matches, IndexOf(null) returns -1, and that number is cast as is.
            dayIndex = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedDayNames.ToList().IndexOf(str);
        }
        var dayOfWeek = (DayOfWeek)dayIndex;
        // The date lies in the current week as bounded by the current culture's first day, so it
        // can be later than today.
        var universalTime = DateUtils.DayOfWeek(DateTime.Today, dayOfWeek).ToUniversalTime();
        if (exprContext.Operator == ">")
        {
            var dateTime = universalTime.AddDays(1.0);
            universalTime = dateTime.AddTicks(-1L);
            exprContext.Value = universalTime;
        }
        else if (exprContext.Operator == "<=")
        {
            var dateTime = universalTime.AddDays(1.0);
            universalTime = dateTime.AddTicks(-1L);
            exprContext.Value = universalTime;
        }
        else if (exprContext.Operator == "=")
        {
            var startDateTime = universalTime;
            var dateTime = startDateTime.AddDays(1.0);
            var endDateTime = dateTime.AddTicks(-1L);
            exprContext.Operator = " ";
            exprContext.Value = string.Format("BETWEEN {0} AND {1}", (object)startDateTime.Ticks, (object)endDateTime.Ticks);
        }
        else
            exprContext.Value = universalTime;
    }

    /// <summary>
    /// Collects the children's fragments in a new list and adds them to the parent as one
    /// AND-joined string without parentheses; grouping comes only from bracketed expressions.
    /// </summary>
    public override string VisitSearchConditionAnd([NotNull] MailQueryLanguageParser.SearchConditionAndContext context)
    {
        contextStack.Push(new List<string>());
        var str = base.VisitSearchConditionAnd(context);
        var collection = contextStack.Pop();
        contextStack.Peek().Add(string.Join(" AND ", (IEnumerable<string>)collection));
        return str;
    }

    /// <summary>
    /// Works like the AND case but joins with OR: children a and b add a OR b to the enclosing
    /// list, and a single child passes through unchanged.
    /// </summary>
    public override string VisitSearchCondition([NotNull] MailQueryLanguageParser.SearchConditionContext context)
    {
        contextStack.Push(new List<string>());
        var str = base.VisitSearchCondition(context);
        var collection = contextStack.Pop();
        contextStack.Peek().Add(string.Join(" OR ", (IEnumerable<string>)collection));
        return str;
    }

    /// <summary>
    /// Only a node with a NOT token gets its own list; otherwise the children write straight into
    /// the parent list.
    /// </summary>
    public override string VisitSearchConditionNot([NotNull] MailQueryLanguageParser.SearchConditionNotContext context)
    {
        if (context.NOT() != null)
            contextStack.Push(new List<string>());
        var str = base.VisitSearchConditionNot(context);
        if (context.NOT() == null)
            return str;
        // A negated node must produce exactly one fragment; zero or several throw.
        if (contextStack.Peek().Count != 1)
            throw new Exception(string.Format("{0} must have only one element when exiting VisitSearchConditionNot.", (object)contextStack));
        var collection = contextStack.Pop();
        // Example: a fragment X is added to the parent as ' NOT X', with a space on each side of
        // NOT.
        contextStack.Peek().Add(" NOT " + collection.First());
        return str;
    }

    /// <summary>
    /// Stores the operator text verbatim so the value visitors that run after it can read it.
    /// </summary>
    public override string VisitComparisonOperator([NotNull] MailQueryLanguageParser.ComparisonOperatorContext context)
    {
        exprContext.Operator = context.GetText();
        return base.VisitComparisonOperator(context);
    }

    /// <summary>
    /// A bracketed expression opens a list that starts with ( and, after the children, ends with ),
    /// joined with no separator, so nested conditions keep their grouping. Any other expression is
    /// a leaf: a fresh ExprContext is filled during the child visits, and its ToText result is
    /// added to the enclosing list.
    /// </summary>
    public override string VisitExpr([NotNull] MailQueryLanguageParser.ExprContext context)
    {
        var withBrackets = IsExprWithBrackets(context);
        if (withBrackets)
        {
            contextStack.Push(new List<string>());
            contextStack.Peek().Add("(");
        }
        else
            exprContext = new ExprContext(keywordsMap, valuesMap);
        var nextResult = base.VisitExpr(context);
        if (withBrackets)
        {
            contextStack.Peek().Add(")");
            var collection = contextStack.Pop();
            contextStack.Peek().Add(string.Join("", (IEnumerable<string>)collection));
        }
        else
        {
            contextStack.Peek().Add(exprContext.ToText());
            // Cleared so the next leaf starts from defaults instead of reusing this field,
            // operator or value.
            exprContext = null;
        }
        return nextResult;
    }

    public override string VisitField([NotNull] MailQueryLanguageParser.FieldContext context)
    {
        // Lower-cased so the lookup in fieldToTableMap, whose keys are all lower case, ignores the
        // case used in the query.
        exprContext.Field = context.GetText().ToLower();
        return base.VisitField(context);
    }

    /// <summary>
    /// Both bracket tokens are needed; an expression with only one of them is handled as a leaf.
    /// </summary>
    private bool IsExprWithBrackets(MailQueryLanguageParser.ExprContext context) => context.LEFT_BRACKET() != null && context.RIGHT_BRACKET() != null;

    /// <summary>
    /// Records where a query field is stored: the table, the column for direct comparison, and
    /// whether the field is searched through MATCH.
    /// </summary>
    private class FieldToTableMapping
    {
        public string TableName { get; set; }

        public string TableColumn { get; set; }

        public bool IsIndexTable { get; set; }
    }

    private class StringUtils
    {
        /// <summary>
        /// Case-insensitive substring test. A null str gives false, because the lifted comparison
        /// of null with 0 is false.
        /// </summary>
        public static bool ContainsIgnoreCase(string str, string subStr) => str?.IndexOf(subStr, StringComparison.InvariantCultureIgnoreCase) >= 0;
    }

    private class DateUtils
    {
        /// <summary>
        /// Returns the given weekday in the same week as dt, using the current culture's first day.
        /// Example: with a Monday start, dt a Thursday and dayOfWeek Tuesday, (7 + (2 - 1)) % 7 =
        /// 1, so the result is that Monday plus one day.
        /// </summary>
        public static DateTime DayOfWeek(DateTime dt, System.DayOfWeek dayOfWeek)
        {
            var firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            var strt = StartOfWeek(dt, firstDayOfWeek);
            var daysFromWeekStart = (7 + (dayOfWeek - firstDayOfWeek)) % 7;
            return strt.AddDays(daysFromWeekStart);
        }

        /// <summary>
        /// Depends on the current culture, so the same query can give different week ranges under
        /// different culture settings.
        /// </summary>
        public static DateTime StartOfWeek(DateTime dt)
        {
            var firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            return StartOfWeek(dt, firstDayOfWeek);
        }

        private static DateTime StartOfWeek(DateTime dt, System.DayOfWeek startOfWeek)
        {
            // Adding 7 before the modulo keeps the offset in 0..6 when the day comes before the
            // week start. Example: Sunday (0) with a Monday start (1) gives (7 - 1) % 7 = 6, so
            // the date goes back six days to Monday, and .Date then drops the time.
            var daysFromWeekStart = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            return dt.AddDays(-1 * daysFromWeekStart).Date;
        }
    }
}
