/*
 * Walks a contacts query parse tree and builds "SELECT Id FROM <table> WHERE ...". A stack of
 * string lists carries partial SQL. Grouping rules push a list, their children append text to it,
 * and on exit the list is joined with AND, OR, brackets or NOT and added to the list below. Each
 * term without brackets gets a fresh expression context, which the field, operator and value
 * visits fill in before it is rendered. Indexed keywords and boolean values are logged in maps
 * exposed through Metadata. Virtual hooks for the table name, the expression context and NOT
 * handling let a subclass target another table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using OfficeSuite.Mail.QueryLanguage.Utils;

namespace OfficeSuite.Mail.QueryLanguage.Contacts
{
    public class SqlStringVisitor : ContactsQueryLanguageParserBaseVisitor<string>
    {
        /// <summary>
        /// The bottom list belongs to Visit. On normal exit every visit method pops what it pushed,
        /// so Visit finds exactly its own list on top.
        /// </summary>
        private readonly Stack<List<string>> contextStack = new Stack<List<string>>();
        /// <summary>
        /// VisitExpr sets this for a term without brackets and clears it once the term's text is
        /// taken. The field, operator and value visits write into it and assume it is set.
        /// </summary>
        private IExprContext exprContext;
        /// <summary>
        /// Visit replaces these lists at the start of each call, so Metadata read afterwards
        /// reflects only that call.
        /// </summary>
        private List<FieldValueMap> keywordsMap = new List<FieldValueMap>();
        private List<FieldValueMap> valuesMap = new List<FieldValueMap>();
        private Dictionary<Guid, SpecialKeywords> parameters = new();

        internal enum SearchKey
        {
            FirstName,
            LastName,
            FullName,
            Email,
            Company,
            Department,
            HomeAddress,
            HomePhone,
            InstantMessenger,
            JobTitle,
            City,
            Address,
            PostalCode,
            MobilePhone,
            OtherAddress,
            PrimaryPhone,
            StateOrProvince,
            PersonalTitle,
            NickName,
            WebPage,
            BusinessPhone,
            BusinessAddress,
            Phone,
            Unsupported
        }
        
        /// <summary>
        /// Keys are lower case, and VisitField lower-cases the field text, so "FirstName" and
        /// "firstname" resolve alike. Some fields share a key: mail and e-maillist both give Email,
        /// and address and mailingaddress both give Address.
        /// </summary>
        internal static readonly Dictionary<string, SearchKey> fieldSearchKeyMap = new Dictionary<string, SearchKey>
        {
            {"firstname", SearchKey.FirstName},
            {"lastname", SearchKey.LastName},
            {"fullname", SearchKey.FullName},
            {"e-maillist", SearchKey.Email},
            {"mail",       SearchKey.Email},
            {"company",    SearchKey.Company},
            {"department", SearchKey.Department},
            {"homeaddress", SearchKey.HomeAddress},
            {"homephone", SearchKey.HomePhone},
            {"imaddress", SearchKey.InstantMessenger},
            {"jobtitle", SearchKey.JobTitle},
            {"city", SearchKey.City},
            {"mailingaddress", SearchKey.Address},
            {"address", SearchKey.Address},
            {"postalcode", SearchKey.PostalCode},
            {"mobilephone", SearchKey.MobilePhone},
            {"otheraddress", SearchKey.OtherAddress},
            {"primaryphone", SearchKey.PrimaryPhone},
            {"stateorprovince", SearchKey.StateOrProvince},
            {"personaltitle", SearchKey.PersonalTitle},
            {"nickname", SearchKey.NickName},
            {"webpage", SearchKey.WebPage},
            {"businessphone", SearchKey.BusinessPhone},
            {"businessaddress", SearchKey.BusinessAddress},
            {"phone", SearchKey.Phone},
        };

        /// <summary>
        /// Maps each search key to where it is searched. The field-less branch of ToText ORs over
        /// every entry whose IsIndex is set, so a new indexed entry also widens field-less
        /// searches.
        /// </summary>
        internal static readonly Dictionary<SearchKey, FieldToTableMapping> searchKeyTableMap = new Dictionary<SearchKey, FieldToTableMapping>
        {
            {SearchKey.FirstName,     new IndexTableField("ContactFirstNameIndex")},
            {SearchKey.LastName,      new IndexTableField("ContactLastNameIndex")},
            {SearchKey.FullName,      new IndexTableField("ContactFullNameIndex")},
            {SearchKey.Email,         new IndexTableField("ContactEmailIndex")},
            {SearchKey.Company,       new IndexTableField("ContactCompanyIndex")},
            {SearchKey.Department,    new IndexTableField("ContactDepartmentIndex")},
            {SearchKey.HomeAddress,   new IndexTableField("ContactHomeAddressIndex")},
            {SearchKey.Phone,         new IndexTableField("ContactPhoneIndex")},
            {SearchKey.HomePhone,     new IndexTableField("ContactHomePhoneIndex")},
            {SearchKey.InstantMessenger,  new IndexTableField("ContactInstantMessengerIndex")},
            {SearchKey.JobTitle,      new IndexTableField("ContactJobTitleIndex")},
            {SearchKey.City,          new IndexTableField("ContactCityIndex")},
            {SearchKey.Address,       new IndexTableField("ContactMailingAddressIndex")},
            {SearchKey.PostalCode,    new IndexTableField("ContactPostalCodeIndex")},
            {SearchKey.MobilePhone,   new IndexTableField("ContactMobilePhoneIndex")},
            {SearchKey.OtherAddress,   new IndexTableField("ContactOtherAddressIndex")},
            {SearchKey.PrimaryPhone,   new IndexTableField("ContactPrimaryPhoneIndex")},
            {SearchKey.StateOrProvince,   new IndexTableField("ContactStateOrProvinceIndex")},
            {SearchKey.PersonalTitle, new IndexTableField("ContactPersonalTitleIndex")},
            {SearchKey.NickName, new IndexTableField("ContactNickNameIndex")},
            {SearchKey.WebPage, new IndexTableField("ContactWebPageIndex")},
            {SearchKey.BusinessPhone, new IndexTableField("ContactBusinessPhoneIndex")},
            {SearchKey.BusinessAddress, new IndexTableField("ContactBusinessAddressIndex")},
        };

        /// <summary>
        /// Holds one term while its child nodes are visited. Field defaults to ANY and Operator to
        /// "=", so a term with no field node searches every indexed table.
        /// </summary>
        internal class ExprContext : IExprContext
        {
            public string Field { get; set; } = "ANY";
            public string Operator { get; set; } = "=";
            public object Value { get; set; }
            public bool IgnoreField { get; set; }

            private readonly List<FieldValueMap> keywordsMap;
            private readonly List<FieldValueMap> valuesMap;

            public ExprContext(List<FieldValueMap> keywordsMap, List<FieldValueMap> valuesMap)
            {
                this.keywordsMap = keywordsMap;
                this.valuesMap = valuesMap;
            }

            /// <summary>
            /// Example: Field firstname, Operator "=" and Value Ann give Id IN (SELECT ContactId
            /// FROM T WHERE T MATCH '"Ann"*'), where T is the entry's TableName. That is a
            /// full-text prefix match. An operator other than ":" or "=" makes it NOT IN. A field
            /// missing from the map yields an empty string and records nothing.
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

                        if (dtInfo.IsIndex)
                        {
                            result = $"Id {opStr}IN (SELECT ContactId FROM {dtInfo.TableName} WHERE {dtInfo.TableName} MATCH '\"{searchValue.Trim('\"')}\"*')";
                        }
                        else if(dtInfo.IsJoin)
                        {
                            if (IgnoreField)
                            {
                                result = $"Id {opStr}IN (SELECT ContactId FROM {dtInfo.TableName} WHERE {searchValue})";
                            }
                            else
                            {
                                result = $"Id {opStr}IN (SELECT ContactId FROM {dtInfo.TableName} WHERE {dtInfo.TableColumn}{Operator}{searchValue})";
                            }
                        }
                        else
                        {
                            // Other entries compare on the Contact row itself as column, operator
                            // and value with no spaces; column C, operator = and value 5 give C=5.
                            if (IgnoreField)
                            {
                                result = searchValue ?? "";
                            }
                            else
                            {
                                result = dtInfo.TableColumn + Operator + searchValue;
                            }
                        }

                        if (dtInfo.IsIndex)
                        {
                            AddToKeywordMap(Field, searchValue);
                        }
                    }
                }
                else
                {
                    // A term with no field ORs one prefix match per indexed table. The brackets
                    // keep the OR list as one unit when it is joined with other entries, and the
                    // keyword is logged under ANY.
                    var orList = new List<string>();

                    foreach (var pair in searchKeyTableMap.Where(x => x.Value.IsIndex))
                    {
                        var dtInfo = pair.Value;
                        orList.Add($"Id {opStr}IN (SELECT ContactId FROM {dtInfo.TableName} WHERE {dtInfo.TableName} MATCH '\"{searchValue.Trim('\"')}\"*')");
                    }

                    AddToKeywordMap("ANY", searchValue);
                    result = "(" + string.Join(" OR ", orList) + ")";
                }

                return result;
            }

            /// <summary>
            /// Ints and longs become digits, and a DateTime becomes its UTC tick count. Other
            /// values become text, with single quotes doubled unless Operator is the single space.
            /// A null Value gives an empty string, and a bool throws NotSupportedException naming
            /// the field.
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

        private class ContactsDataTableField : DataTableField
        {
            public ContactsDataTableField(string columnName) : base("Contact", columnName)
            {
            }
        }

        /// <summary>
        /// Called once per term without brackets; a subclass returns its own context to change how
        /// terms render.
        /// </summary>
        internal virtual IExprContext CreateExprContext(List<FieldValueMap> keywordsMap, List<FieldValueMap> valuesMap)
        {
            return new ExprContext(keywordsMap, valuesMap);
        }

        internal virtual string TableName => "Contact";

        /// <summary>
        /// Receives the single text a NOT produced. The base prefixes " NOT ", as in " NOT Id IN
        /// (...)", and adds the result to the enclosing list.
        /// </summary>
        internal virtual void HandleInversion(List<string> parentCtx, string query)
        {
            parentCtx.Add(" NOT " + query);
        }

        /// <summary>
        /// Built from the current lists on each read, so read it after Visit; the next Visit swaps
        /// in new lists.
        /// </summary>
        public SqlStringVisitorMetadata Metadata => new SqlStringVisitorMetadata(keywordsMap, valuesMap, parameters);

        /// <summary>
        /// Pushes the root list, walks the tree, then joins whatever entries reached the root with
        /// AND. Two root entries A and B give SELECT Id FROM Contact WHERE A AND B.
        /// </summary>
        public override string Visit([NotNull] IParseTree tree)
        {
            keywordsMap = new List<FieldValueMap>();
            valuesMap = new List<FieldValueMap>();
            contextStack.Push(new List<string>());

            base.Visit(tree);

            var filterCriteria = contextStack.Pop();
            var whereConditions = string.Join(" AND ", filterCriteria);

            var sb = new StringBuilder("SELECT Id FROM " + TableName + " WHERE ");
            sb.Append(whereConditions);
            return sb.ToString();
        }

        public override string VisitErrorNode([NotNull] IErrorNode node)
        {
            return base.VisitErrorNode(node);
        }

        public override string VisitValue([NotNull] ContactsQueryLanguageParser.ValueContext context)
        {
            // A BOOLEAN token sets a bool Value. GetStringValue later rejects it, so a boolean
            // term ends in NotSupportedException.
            if (context.BOOLEAN() != null)
            {
                var stringValue = context.BOOLEAN().ToString();
                VisitBooleanValue(stringValue);
            }
            else if (context.INT() == null)
            {
                exprContext.Value = context.GetText();
            }

            return base.VisitValue(context);
        }

        /// <summary>
        /// "true" and "yes" in any case give true, and anything else gives false. The value is
        /// logged under the current field, and Operator becomes a single space.
        /// </summary>
        private void VisitBooleanValue(string stringValue)
        {
            exprContext.Operator = " ";
            exprContext.Value = stringValue?.Equals("true", StringComparison.InvariantCultureIgnoreCase) == true ||
                                stringValue?.Equals("yes", StringComparison.InvariantCultureIgnoreCase) == true;
            exprContext.AddToValueMap(exprContext.Field, exprContext.Value);
        }

        /// <summary>
        /// Pushes a list for the children, joins what they added with AND, and appends that as one
        /// entry to the enclosing list; children A and B give "A AND B".
        /// </summary>
        public override string VisitSearchConditionAnd([NotNull] ContactsQueryLanguageParser.SearchConditionAndContext context)
        {
            contextStack.Push(new List<string>());
            var result = base.VisitSearchConditionAnd(context);
            var parentContext = contextStack.Pop();
            contextStack.Peek().Add(string.Join(" AND ", parentContext));
            return result;
        }

        /// <summary>
        /// Same pattern as the AND rule, joining the children with OR and adding no brackets.
        /// </summary>
        public override string VisitSearchCondition([NotNull] ContactsQueryLanguageParser.SearchConditionContext context)
        {
            contextStack.Push(new List<string>());
            var result = base.VisitSearchCondition(context);
            var parentContext = contextStack.Pop();
            contextStack.Peek().Add(string.Join(" OR ", parentContext));
            return result;
        }

        /// <summary>
        /// Only a NOT token gets its own list. The negated part must leave exactly one entry, which
        /// HandleInversion wraps and adds to the enclosing list. Otherwise an exception is thrown,
        /// and the caller's catch turns it into an error result.
        /// </summary>
        public override string VisitSearchConditionNot([NotNull] ContactsQueryLanguageParser.SearchConditionNotContext context)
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
                    var searchConditionNotContext = contextStack.Pop();
                    var parentContext = contextStack.Peek();
                    var item = searchConditionNotContext.First();
                    HandleInversion(parentContext, item);
                    return result;
                }
                throw new Exception($"{contextStack} must have only one element when exiting VisitSearchConditionNot.");
            }

            return result;
        }

        /// <summary>
        /// Stores the raw operator text. ToText treats ":" and "=" as a match and any other
        /// operator as negated for indexed fields, and places it verbatim between column and value
        /// for plain columns.
        /// </summary>
        public override string VisitComparisonOperator([NotNull] ContactsQueryLanguageParser.ComparisonOperatorContext context)
        {
            exprContext.Operator = context.GetText();
            return base.VisitComparisonOperator(context);
        }

        /// <summary>
        /// For a bracketed expr, a list starting with "(" collects the inner text, ")" is appended,
        /// and the pieces are concatenated, so inner "A OR B" becomes "(A OR B)". Otherwise a fresh
        /// context must exist before the child visits run; they fill it in, its ToText is appended,
        /// and it is cleared.
        /// </summary>
        public override string VisitExpr([NotNull] ContactsQueryLanguageParser.ExprContext context)
        {
            var hasBrackets = IsExprWithBrackets(context);

            if(hasBrackets)
            {
                contextStack.Push(new List<string>());
                contextStack.Peek().Add("(");                
            }
            else
            {
                exprContext = CreateExprContext(keywordsMap, valuesMap);
            }

            var result = base.VisitExpr(context);

            if(hasBrackets)
            {
                contextStack.Peek().Add(")");
                var parentContext = contextStack.Pop();
                contextStack.Peek().Add(string.Join("", parentContext));
            }
            else
            {
                contextStack.Peek().Add(exprContext.ToText());
                exprContext = null;
            }

            return result;
        }

        /// <summary>
        /// Lower-cased so that lookups in fieldSearchKeyMap ignore case.
        /// </summary>
        public override string VisitField([NotNull] ContactsQueryLanguageParser.FieldContext context)
        {
            exprContext.Field = context.GetText().ToLower();
            return base.VisitField(context);
        }

        protected bool IsExprWithBrackets(ContactsQueryLanguageParser.ExprContext context)
        {
            return context.LEFT_BRACKET() != null &&
                context.RIGHT_BRACKET() != null;
        }
    }
}
