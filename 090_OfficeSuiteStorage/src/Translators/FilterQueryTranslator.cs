using System.Data.SQLite;
using System.Linq;
using System.Text;
using System;
using System.Linq.Expressions;
using System.Collections;
using OfficeSuite.Storage.SqlQuery;
using System.Collections.Generic;
    
namespace OfficeSuite.Storage.Translators
{
    /// <summary>
    /// Emits the WHERE clause into a shared builder and collects the parameter values it
    /// references.
    /// </summary>
    internal class FilterQueryTranslator : QueryVisitorBase
    {
        private int parameterCount = 0;
        private bool isFirstHandled = false;
        List<SQLiteParameter> parameters = new List<SQLiteParameter>();
        LikeClauseMetadata likeClauseMetadata;
        
        public IEnumerable<SQLiteParameter> Parameters { get => parameters; }
        
        /// <summary>
        /// Each expression is joined with AND after a single WHERE; with no expressions nothing is
        /// appended.
        /// </summary>
        public string Translate(IEnumerable<Expression> expressions, StringBuilder stringBuilder)
        {
            this.stringBuilder = stringBuilder;
            // The parameter list is reset, but the numbering is not, so names keep rising across
            // calls on this instance (@p1, @p2, then @p3...).
            parameters = new List<SQLiteParameter>();
            isFirstHandled = false;
   
            foreach (var expression in expressions)
            {
                if (!isFirstHandled)
                {
                    stringBuilder.Append(" WHERE ");
                    isFirstHandled = true;
                }
                else
                {
                    stringBuilder.Append(" AND ");
                }
                    
                Visit(expression);
            }

            return stringBuilder.ToString();
        }

        protected override Expression VisitMember(MemberExpression node)
        {
            // A member read straight off the lambda parameter is a column; any other member is
            // evaluated now and sent as a value.
            if (node.Expression is ParameterExpression) // it is a column name
            {
                stringBuilder.Append(node.Member.Name.AsEscapedSQLParameterName());
            }
            else if (node.Member is System.Reflection.PropertyInfo)
            {
                var value = GetValueEx(node);
                AddParameter(value);
            }
            else if (node.Member != null) // it is a field/property
            {
                var value = GetValueEx(node);
                AddParameter(value);
            }
            else
            {
                throw new NotSupportedException(string.Format("The given expression is not supported: {0}", node.Expression));
            }

            return node;
        }

        protected override Expression VisitConstant(ConstantExpression node)
        {
            // A null constant becomes the SQL literal NULL only for nullable value types and
            // strings; other null types throw.
            if (node.Value != null)
            {
                var value = GetValueEx(node);
                AddParameter(value);
            }
            else if (Nullable.GetUnderlyingType(node.Type) != null)
            {
                stringBuilder.Append("NULL");
            }
            else if (node.Type == typeof(string))
            {
                stringBuilder.Append("NULL");
            }
            else
            {
                throw new NotSupportedException();
            }

            return node;
        }

        protected override Expression VisitUnary(UnaryExpression node)
        {
            switch (node.NodeType)
            {
                // Convert is dropped so enum or widened operands map to the underlying column or
                // value.
                case ExpressionType.Convert:
                    Visit(node.Operand);
                    break;

                case ExpressionType.Not:
                    stringBuilder.Append(" NOT ");
                    Visit(node.Operand);
                    break;

                default:
                    throw new NotSupportedException(string.Format("The unary operator '{0}' is not supported", node.NodeType));
            }

            return node;
        }

        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            if (IsHasFlag(node))
            {
                int mask;
                HandleHasFlag(node, out mask);
                // HasFlag is emitted as (column & flag) = flag, so the mask must be written last.
                stringBuilder.Append(string.Format(" = {0}", mask)); // mask bitwise AND flag = flag
            }
            else if (IsCollectionContains(node)) // if it is collection_instance.Contains(value) syntax
            {
                HandleCollectionContains(node);
            }
            else if (IsStringContains(node)) // if it is string_instance.Contains(value) syntax
            {
                HandleStringContains(node);
            }
            else if (IsStringStartsWith(node)) // if it is string_instance.StartsWith(value) syntax
            {
                HandleStringStartsWith(node);
            }
            else if (IsStringEndsWith(node)) // if it is string_instance.EndsWith(value) syntax
            {
                HandleStringEndsWith(node);
            }
            else if (IsStringToLower(node))
            {
                HandleStringToLower(node);
            }
            else if (IsStringToUpper(node))
            {
                HandleStringToUpper(node);
            }
            else
            {
                throw new NotSupportedException("The method call '" + node.Method.Name + "' is not supported.");
            }

            return node;
        }

        protected override Expression VisitBinary(BinaryExpression node)
        {
            // Each binary node is wrapped in parentheses so nested AND/OR keep their precedence in
            // SQL.
            stringBuilder.Append("(");

            if (IsHasFlag(node))
            {
                HandleHasFlag(node);
            }
            else if (IsCollectionContains(node))
            {
                HandleCollectionContains(node);
            }
            else if (IsStringContains(node))
            {
                HandleStringContains(node);
            }
            else if (IsStringStartsWith(node))
            {
                HandleStringStartsWith(node);
            }
            else if (IsStringEndsWith(node))
            {
                HandleStringEndsWith(node);
            }
            else
            {
                HandleBinary(node);
            }

            stringBuilder.Append(")");
            return node;
        }

        private void AddParameter(object value)
        {
            if (value == null)
            {
                stringBuilder.Append("NULL");
            }
            else
            {
                // Pre-increment makes the first parameter @p1.
                string sqlParameter = "@p" + ++parameterCount;
                stringBuilder.Append(sqlParameter);

                if (value is string) // if string, escape string
                {
                    var stringValue = value.ToString();
                    // A pending LIKE pattern applies only to the next string value, which gets
                    // escaped and wrapped in wildcards.
                    stringValue = HandleLikeClauseStringIfNeeded(stringValue);
                    parameters.Add(new SQLiteParameter(sqlParameter, stringValue));
                }
                else // the property is not a string
                {
                    parameters.Add(new SQLiteParameter(sqlParameter, value));
                }
            }
        }
        
        private string HandleLikeClauseStringIfNeeded(string stringValue)
        {
            string result = stringValue;
            
            if (likeClauseMetadata != null)
            {
                result = likeClauseMetadata.GetLikeStringValue(result);
                // Cleared after use so later string parameters are compared literally.
                likeClauseMetadata = null;
            }
            
            return result;
        }
        
        void HandleBinary(BinaryExpression node)
        {
            // The left operand is written before the operator and the right after, so the output
            // follows the expression's order.
            this.Visit(node.Left);

            // Comparisons against a null nullable or null string need IS / IS NOT instead of = and
            // <>, which never match NULL.
            if (this.IsNullableWithoutValue(node.Left) || this.IsNullableWithoutValue(node.Right))
            {
                this.HandleBinaryNullableWithoutValue(node.NodeType);
            }
            else if (this.IsStringWithNullValue(node.Left) || this.IsStringWithNullValue(node.Right))
            {
                this.HandleBinaryStringWithNullValue(node.NodeType);
            }
            else
            {
                this.HandleBinaryNodeType(node.NodeType);
            }

            this.Visit(node.Right);
        }

        bool IsCollectionContains(BinaryExpression node)
        {
            if ((node.NodeType == ExpressionType.Equal || node.NodeType == ExpressionType.NotEqual) && 
                (IsCollectionContains(node.Left) || IsCollectionContains(node.Right)))
            {
                return true;
            }

            return false;
        }

        bool IsCollectionContains(Expression node)
        {
            bool result = false;
            
            if (node is MethodCallExpression && IsCollectionContains(node as MethodCallExpression))
            {
                result = true;
            }
            
            return result;
        }

        bool IsCollectionContains(MethodCallExpression node)
        {
            bool result = false;

            if (node.Method.Name == "Contains" && node.Method.DeclaringType != typeof(string))
            {
                result = true;
            }

            return result;
        }

        void HandleCollectionContains(BinaryExpression node)
        {
            // A bare call with no true/false constant counts as "== true".
            bool expressionValueIsTrue = true;
            
            if (node.Left is ConstantExpression)
            {
                expressionValueIsTrue = (bool)this.GetValue(node.Left);
            }
            else if (node.Right is ConstantExpression)
            {
                expressionValueIsTrue = (bool)this.GetValue(node.Right);
            }

            /*
            if x is true and y is true, x.Equals(y) is true
            if x is true and y is false, x.Equals(y) is false
            if x is false and y is true, x.Equals(y) is false
            if x is false and y is false, x.Equals(y) is true

            if x is true and y is true, x != y is false
            if x is true and y is false, x != y is true
            if x is false and y is true, x != y is true
            if x is false and y is false, x != y is false

            if x is true and y is true, x.Equals(y) is true, x = y is true, x != y is false
            if x is true and y is false, x.Equals(y) is false, x == y is false, x != y is true
            if x is false and y is true, x.Equals(y) is false, x == y is false, x != y is true
            if x is false and y is false, x.Equals(y) is true, x = y is true, x != y is false
    
            X - NOT
                
            if node.NodeType is Equal
                we have to negate expressionValueIsTrue
    
            if node.NodeType is NotEqual
                we don't have to negate expressionValueIsTrue
            */

            if (node.NodeType != ExpressionType.Equal || !expressionValueIsTrue)
            {
                if (node.NodeType != ExpressionType.NotEqual || expressionValueIsTrue)
                {
                    // NOT is written when the call is compared with false by ==, or with true by
                    // !=, for example x.Contains(v) == false.
                    if (node.NodeType == ExpressionType.Equal && !expressionValueIsTrue || node.NodeType == ExpressionType.NotEqual && expressionValueIsTrue != false)
                    {
                        stringBuilder.Append(" NOT ");
                    }
                }
            }

            if (IsCollectionContains(node.Left))
            {
                HandleCollectionContains(node.Left as MethodCallExpression);
            }
            else if (IsCollectionContains(node.Right))
            {
                HandleCollectionContains(node.Right as MethodCallExpression);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        void HandleCollectionContains(MethodCallExpression node)
        {
            // collection.Contains syntax
            Expression collection;
            MemberExpression property;

            // Extension form Enumerable.Contains(source, item) has the collection first; the
            // instance form List.Contains(item) has it on the object.
            if (node.Method.IsDefined(typeof(System.Runtime.CompilerServices.ExtensionAttribute), false) && node.Arguments.Count == 2)
            {
                /*
                IEnumerable.Contains(collection, property) syntax
                Expression 'a.Color' of type 'OfficeSuite.Storage.Repository.TestConstlasses2+Enum1' cannot be used for parameter of type 'System.Int64' of method 'Boolean Contains(System.Collections.Generic.IEnumerable`1[System.Int64], Int64)'
                */

                collection = node.Arguments[0];
                property = this.HandleArgumentInCollectionContains(node.Arguments[1]);
            }
            else if (!node.Method.IsDefined(typeof(System.Runtime.CompilerServices.ExtensionAttribute), false) && node.Arguments.Count == 1)
            {
                /*
                collection.Contains(property) syntax
                'Value' of type 'OfficeSuite.Storage.Repository.TestConstlasses2+Enum1' cannot be used for parameter of type 'System.Int64' of method 'Boolean Contains(Int64)'
                */
                
                collection = node.Object;
                property = this.HandleArgumentInCollectionContains(node.Arguments[0]);
            }
            else
            {
                throw new NotSupportedException("The method call '" + node.Method.Name + "' is not supported.");
            }

            // The collection is evaluated now; strings are inlined quoted and escaped, bools become
            // 1 or 0, and other values are sent as parameters.
            var ce = (IEnumerable)this.GetValue(collection);
            List<string> valueArray = new List<string>();

            foreach (object obj in ce)
            {
                var newValue = this.GetValueEx(Expression.Constant(obj));

                if (newValue != null)
                {
                    if (newValue is string)
                    {
                        valueArray.Add("'" + (newValue as string).AsEscapedSqlString() + "'");
                    }
                    else if (newValue is bool)
                    {
                        bool boolValue = (bool)newValue;
                        valueArray.Add(boolValue ? "1" : "0");
                    }
                    else
                    {
                        string sqlParameter = "@p" + ++parameterCount;
                        parameters.Add(new SQLiteParameter(sqlParameter, newValue));
                        valueArray.Add(sqlParameter);
                    }
                }
                else
                {
                    // A null item throws because SQL IN never matches NULL.
                    throw new NotSupportedException("Null values are not supported.");
                }
            }

            // An empty collection yields "IN ()".
            stringBuilder.Append(property.Member.Name.AsEscapedSQLParameterName() + " IN (" + string.Join(", ", valueArray) + ")");
        }

        MemberExpression HandleArgumentInCollectionContains(Expression node)
        {
            MemberExpression property = null;
            
            /*
            (value(OfficeSuite.Storage.Repository.TestConstlasses2+TestClass).entityColors As IEnumerable`1).Contains(
	            value(OfficeSuite.Storage.Repository.TestConstlasses2+TestClass).Color
            )
            here Color it is a MemberExpression
            
            and
            
            value(OfficeSuite.Storage.Repository.TestConstlasses2+TestClass).enumList.Contains(
                value(OfficeSuite.Storage.Repository.TestConstlasses2+TestClass).Color
            )
            here Color is a UnaryExpression with UnaryExpression.Operand equal to a MemberExpression
            
            always remove ConvertExpression (UnaryExpression)
            in order to be able to set the exact name of the property we care about
            */
            
            if (node is MemberExpression)
            {
                property = node as MemberExpression;
            }
            else if (node is UnaryExpression && (node as UnaryExpression).NodeType == ExpressionType.Convert)
            {
                // Convert is removed so the column name comes from the underlying member, for
                // example an enum cast to long.
                property = (node as UnaryExpression).Operand as MemberExpression;
            }
            else
            {
                throw new NotSupportedException("");
            }
            
            return property;
        }
        
        bool IsStringContains(BinaryExpression node)
        {
            bool result = false;
            
            if (node.NodeType == ExpressionType.Equal || node.NodeType == ExpressionType.NotEqual)
            {
                if (IsStringContains(node.Left) || IsStringContains(node.Right))
                {
                    result = true;
                }
            }
            
            return result;
        }
        
        bool IsStringContains(Expression node)
        {
            bool result = false;
            
            if (node is MethodCallExpression && (node as MethodCallExpression).Method.Name == "Contains" && (node as MethodCallExpression).Method.DeclaringType == typeof(string))
            {
                result = true;
            }
            
            return result;
        }

        void HandleStringContains(BinaryExpression node)
        {
            bool expressionValueIsTrue = true;
            
            if (node.Left is ConstantExpression)
            {
                expressionValueIsTrue = (bool)GetValue(node.Left);
            }
            else if (node.Right is ConstantExpression)
            {
                expressionValueIsTrue = (bool)GetValue(node.Right);
            }

            /*
            if x is true and y is true, x.Equals(y) is true
            if x is true and y is false, x.Equals(y) is false
            if x is false and y is true, x.Equals(y) is false
            if x is false and y is false, x.Equals(y) is true

            if x is true and y is true, x != y is false
            if x is true and y is false, x != y is true
            if x is false and y is true, x != y is true
            if x is false and y is false, x != y is false

            if x is true and y is true, x.Equals(y) is true, x = y is true, x != y is false
            if x is true and y is false, x.Equals(y) is false, x == y is false, x != y is true
            if x is false and y is true, x.Equals(y) is false, x == y is false, x != y is true
            if x is false and y is false, x.Equals(y) is true, x = y is true, x != y is false
    
            X - NOT
                
            if node.NodeType is Equal
                we have to negate expressionValueIsTrue
    
            if node.NodeType is NotEqual
                we don't have to negate expressionValueIsTrue
            */

            if (node.NodeType != ExpressionType.Equal || !expressionValueIsTrue)
            {
                if (node.NodeType != ExpressionType.NotEqual || expressionValueIsTrue)
                {
                    if (node.NodeType == ExpressionType.Equal && !expressionValueIsTrue || node.NodeType == ExpressionType.NotEqual && expressionValueIsTrue != false)
                    {
                        stringBuilder.Append(" NOT ");
                    }
                }
            }

            if (IsStringContains(node.Left))
            {
                HandleStringContains(node.Left as MethodCallExpression);
            }
            else if (IsStringContains(node.Right))
            {
                HandleStringContains(node.Right as MethodCallExpression);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        void HandleStringContains(MethodCallExpression node)
        {
            // x_string.Contains(value) syntax
            Visit(node.Object);

            stringBuilder.Append(" LIKE ");
            // Contains matches anywhere: a value like ab becomes the pattern %ab%, with LIKE
            // special characters in the value escaped.
            likeClauseMetadata = new LikeClauseMetadata("%", "%");
     
            Visit(node.Arguments[0]);
            likeClauseMetadata = null;
            // The backslash escape character must match the one used by
            // LikeClauseSpecialCharacters.
            stringBuilder.Append(" ESCAPE '\\'");
        }

        bool IsStringStartsWith(BinaryExpression node)
        {
            bool result = false;
            
            if (node.NodeType == ExpressionType.Equal || node.NodeType == ExpressionType.NotEqual)
            {
                if (IsStringStartsWith(node.Left) || IsStringStartsWith(node.Right))
                {
                    result = true;
                }
            }
            
            return result;
        }

        bool IsStringStartsWith(Expression node)
        {
            bool result = false;
            
            if (node is MethodCallExpression && (node as MethodCallExpression).Method.Name == "StartsWith" && (node as MethodCallExpression).Method.DeclaringType == typeof(string))
            {
                result = true;
            }
            
            return result;
        }

        void HandleStringStartsWith(BinaryExpression node)
        {
            bool expressionValueIsTrue = true;
            
            if (node.Left is ConstantExpression)
            {
                expressionValueIsTrue = (bool)GetValue(node.Left);
            }
            else if (node.Right is ConstantExpression)
            {
                expressionValueIsTrue = (bool)GetValue(node.Right);
            }

            /*
            if x is true and y is true, x.Equals(y) is true
            if x is true and y is false, x.Equals(y) is false
            if x is false and y is true, x.Equals(y) is false
            if x is false and y is false, x.Equals(y) is true

            if x is true and y is true, x != y is false
            if x is true and y is false, x != y is true
            if x is false and y is true, x != y is true
            if x is false and y is false, x != y is false

            if x is true and y is true, x.Equals(y) is true, x = y is true, x != y is false
            if x is true and y is false, x.Equals(y) is false, x == y is false, x != y is true
            if x is false and y is true, x.Equals(y) is false, x == y is false, x != y is true
            if x is false and y is false, x.Equals(y) is true, x = y is true, x != y is false
    
            X - NOT
                
            if node.NodeType is Equal
                we have to negate expressionValueIsTrue
    
            if node.NodeType is NotEqual
                we don't have to negate expressionValueIsTrue
            */

            if (node.NodeType != ExpressionType.Equal || !expressionValueIsTrue)
            {
                if (node.NodeType != ExpressionType.NotEqual || expressionValueIsTrue)
                {
                    if (node.NodeType == ExpressionType.Equal && !expressionValueIsTrue || node.NodeType == ExpressionType.NotEqual && expressionValueIsTrue != false)
                    {
                        stringBuilder.Append(" NOT ");
                    }
                }
            }

            if (IsStringStartsWith(node.Left))
            {
                HandleStringStartsWith(node.Left as MethodCallExpression);
            }
            else if (IsStringStartsWith(node.Right))
            {
                HandleStringStartsWith(node.Right as MethodCallExpression);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        void HandleStringStartsWith(MethodCallExpression node)
        {
            // x_string.Startswith(value) syntax
            Visit(node.Object);

            stringBuilder.Append(" LIKE ");
            // StartsWith only adds a trailing wildcard: ab becomes ab%.
            likeClauseMetadata = new LikeClauseMetadata("", "%");

            Visit(node.Arguments[0]);
            likeClauseMetadata = null;
            stringBuilder.Append(" ESCAPE '\\'");
        }     
        
        bool IsStringEndsWith(BinaryExpression node)
        {
            bool result = false;
            
            if (node.NodeType == ExpressionType.Equal || node.NodeType == ExpressionType.NotEqual)
            {
                if (IsStringEndsWith(node.Left) || IsStringEndsWith(node.Right))
                {
                    result = true;
                }
            }
            
            return result;
        }

        bool IsStringEndsWith(Expression node)
        {
            bool result = false;
            
            if (node is MethodCallExpression && (node as MethodCallExpression).Method.Name == "EndsWith" && (node as MethodCallExpression).Method.DeclaringType == typeof(string))
            {
                result = true;
            }
            
            return result;
        }

        void HandleStringEndsWith(BinaryExpression node)
        {
            bool expressionValueIsTrue = true;
            
            if (node.Left is ConstantExpression)
            {
                expressionValueIsTrue = (bool)GetValue(node.Left);
            }
            else if (node.Right is ConstantExpression)
            {
                expressionValueIsTrue = (bool)GetValue(node.Right);
            }

            /*
            if x is true and y is true, x.Equals(y) is true
            if x is true and y is false, x.Equals(y) is false
            if x is false and y is true, x.Equals(y) is false
            if x is false and y is false, x.Equals(y) is true

            if x is true and y is true, x != y is false
            if x is true and y is false, x != y is true
            if x is false and y is true, x != y is true
            if x is false and y is false, x != y is false

            if x is true and y is true, x.Equals(y) is true, x = y is true, x != y is false
            if x is true and y is false, x.Equals(y) is false, x == y is false, x != y is true
            if x is false and y is true, x.Equals(y) is false, x == y is false, x != y is true
            if x is false and y is false, x.Equals(y) is true, x = y is true, x != y is false
            
            X - NOT
                
            if node.NodeType is Equal
                we have to negate expressionValueIsTrue
    
            if node.NodeType is NotEqual
                we don't have to negate expressionValueIsTrue
            */

            if (node.NodeType != ExpressionType.Equal || !expressionValueIsTrue)
            {
                if (node.NodeType != ExpressionType.NotEqual || expressionValueIsTrue)
                {
                    if (node.NodeType == ExpressionType.Equal && !expressionValueIsTrue || node.NodeType == ExpressionType.NotEqual && expressionValueIsTrue != false)
                    {
                        stringBuilder.Append(" NOT ");
                    }
                }
            }

            if (IsStringEndsWith(node.Left))
            {
                HandleStringEndsWith(node.Left as MethodCallExpression);
            }
            else if (IsStringEndsWith(node.Right))
            {
                HandleStringEndsWith(node.Right as MethodCallExpression);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        void HandleStringEndsWith(MethodCallExpression node)
        {
            // x_string.EndsWith(value) syntax
            Visit(node.Object);

            stringBuilder.Append(" LIKE ");
            // EndsWith only adds a leading wildcard: ab becomes %ab.
            likeClauseMetadata = new LikeClauseMetadata("%", "");
     
            Visit(node.Arguments[0]);
            likeClauseMetadata = null;
            stringBuilder.Append(" ESCAPE '\\'");
        }
        
        /// <summary>
        /// Holds the wildcards for one pending LIKE argument; the value is escaped before the
        /// wildcards are added so they stay active.
        /// </summary>
        private class LikeClauseMetadata
        {
            public LikeClauseMetadata(string prefix, string suffix)
            {
                Prefix = prefix;
                Suffix = suffix;
            }

            public string Prefix { get; private set; }
            public string Suffix { get; private set; }

            private string GetEscapedStringValue(string stringValue)
            {
                var result = stringValue;

                foreach (var specialCharacter in LikeClauseSpecialCharacters.Characters)
                {
                    result = result.Replace(specialCharacter.Value, specialCharacter.EscapedValue);
                }

                return result;
            }

            public string GetLikeStringValue(string stringValue)
            {
                return Prefix + GetEscapedStringValue(stringValue) + Suffix;
            }
        }
    }
}
