/*
 * Builds SQL over the quoted Group table from the contacts query language. Visit runs the same
 * parse pipeline as the contacts visitor but walks the tree with GroupSqlStringVisitor. That
 * visitor reuses the base tree walk and supplies its own table name, expression context and NOT
 * rule. A term with no field becomes a full-text prefix match on group names. A term naming a
 * field from the contacts map becomes a condition that no row satisfies, and negating that
 * condition leaves it unchanged.
 */
using System;
using System.Collections.Generic;
using Antlr4.Runtime;
using OfficeSuite.Mail.QueryLanguage.Utils;


namespace OfficeSuite.Mail.QueryLanguage.Contacts
{
    public class SqlQueryContactGroupVisitor : ISqlQueryVisitor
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
                var visitor = new GroupSqlStringVisitor();
                var sql = visitor.Visit(tree);

                // Whatever the listener recorded is returned alongside the SQL; the metadata
                // carries the keywords gathered during the walk.
                return new SqlQueryVisitorResult(sql, errorListener.Errors, 0, visitor.Metadata);
            }
            catch (Exception e)
            {
                return new SqlQueryVisitorResult(string.Empty, new List<string>() {e.Message}, 0, null);
            }
        }
    }

    public class GroupSqlStringVisitor : SqlStringVisitor
    {
        /// <summary>
        /// A constant condition that no row satisfies. HandleInversion compares against this exact
        /// text, so any change here applies to both places.
        /// </summary>
        private const string ImpossibleQuery = "TRUE = FALSE";

        private class GroupExprContext : IExprContext
        {
            public string Field { get; set; } = "ANY";
            public string Operator { get; set; } = "=";
            public object Value { get; set; }
            public bool IgnoreField { get; set; }

            private readonly List<FieldValueMap> keywordsMap;
            private readonly List<FieldValueMap> valuesMap;

            public GroupExprContext(List<FieldValueMap> keywordsMap, List<FieldValueMap> valuesMap)
            {
                this.keywordsMap = keywordsMap;
                this.valuesMap = valuesMap;
            }

            /// <summary>
            /// Example: field ANY, operator "=" and value Team give (Id IN (SELECT GroupId FROM
            /// GroupNameIndex WHERE GroupNameIndex MATCH '"Team"*')). Any operator other than ":"
            /// or "=" turns IN into NOT IN. A named field found in the map yields ImpossibleQuery;
            /// a field not found yields an empty string.
            /// </summary>
            public string ToText()
            {
                var result = string.Empty;
                var searchValue = GetStringValue();
                var opStr = Operator is ":" or "=" ? string.Empty : "NOT ";

                if (Field != "ANY")
                {
                    if (fieldSearchKeyMap.TryGetValue(Field, out var searchKey) && searchKey != SearchKey.Unsupported)
                    {
                        var dtInfo = searchKeyTableMap[searchKey];
                        result = ImpossibleQuery;
                        // Indexed fields still record their keyword, even though the SQL for them
                        // matches nothing.
                        if (dtInfo.IsIndex)
                        {
                            AddToKeywordMap(Field, searchValue);
                        }
                    }
                }
                else
                {
                    AddToKeywordMap("ANY", searchValue);
                    // Surrounding double quotes are stripped and the value is quoted again with a
                    // trailing *, so MATCH finds names that start with it.
                    result = $@"(Id {opStr}IN (SELECT GroupId FROM GroupNameIndex WHERE GroupNameIndex MATCH '""{searchValue.Trim('\"')}""*'))";
                }

                return result;
            }

            /// <summary>
            /// Renders Value as SQL text. Ints and longs become digits, and a DateTime becomes its
            /// UTC tick count. Anything else becomes text with single quotes doubled, so O'Neil
            /// becomes O''Neil, unless Operator is the single space. A bool throws
            /// NotSupportedException naming the field.
            /// </summary>
            private string GetStringValue()
            {
                string strValue;
                if (Value is bool)
                {
                    var bValue = (bool)Value;
                    fieldSearchKeyMap.TryGetValue(Field, out SearchKey searchKey);
                    throw new NotSupportedException("Field '" + Field + "' is not supported.");
                }

                if (Value is int intValue)
                {
                    strValue = intValue.ToString();
                }
                else if (Value is long longValue)
                {
                    strValue = longValue.ToString();
                }
                else if (Value is DateTime dtValue)
                {
                    strValue = dtValue.ToUniversalTime().Ticks.ToString();
                }
                else if (Operator == " ")
                {
                    strValue = Value as string ?? Value?.ToString() ?? string.Empty;
                }
                else
                {
                    strValue = Value as string ?? Value?.ToString() ?? string.Empty;

                    if (!string.IsNullOrEmpty(strValue))
                    {
                        strValue = strValue.Replace("'", "''");
                    }
                }

                return strValue;
            }

            private void AddToKeywordMap(string field, string keyword)
            {
                keywordsMap.Add(new FieldValueMap(field, keyword));
            }

            public void AddToValueMap(string field, object value)
            {
                valuesMap.Add(new FieldValueMap(field, value));
            }
        }

        /// <summary>
        /// GROUP is an SQL keyword, so the name is quoted; the base Visit places it after FROM.
        /// </summary>
        internal override string TableName => "\"Group\"";

        /// <summary>
        /// The base VisitExpr calls this for each term without brackets. The lists are the
        /// visitor's current maps, so keywords added here appear in Metadata.
        /// </summary>
        internal override IExprContext CreateExprContext(List<FieldValueMap> keywordsMap, List<FieldValueMap> valuesMap)
        {
            return new GroupExprContext(keywordsMap, valuesMap);
        }

        /// <summary>
        /// A negated impossible condition is kept as it is, so a negated field term still matches
        /// no group rather than every group. Any other text gets the base " NOT " prefix.
        /// </summary>
        internal override void HandleInversion(List<string> parentCtx, string query)
        {
            if (query == ImpossibleQuery)
            {
                parentCtx.Add(query);
            }
            else
            {
                base.HandleInversion(parentCtx, query);
            }
        }

        private class ContactsDataTableField : DataTableField
        {
            public ContactsDataTableField(string columnName) : base("Group", columnName)
            {
            }
        }
    }
}
