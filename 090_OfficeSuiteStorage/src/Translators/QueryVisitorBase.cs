/*
 * Shared helpers for expression visitors that write SQL text into the stringBuilder field, which
 * each subclass must assign before it visits anything. Captured values are worked out by compiling
 * and running the subtree, and GetValueEx turns enums and nullables into their underlying numbers.
 * Binary operators are mapped to SQL operator text, and comparisons with null become IS or IS NOT,
 * since SQL "= NULL" never matches. Enum.HasFlag calls become bitmask expressions, and string
 * ToLower and ToUpper become LOWER and UPPER around the visited receiver.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace OfficeSuite.Storage.Translators
{
    internal abstract class QueryVisitorBase : ExpressionVisitor
    {
        /// <summary>
        /// Target of every append in this class; it is null until a subclass sets it.
        /// </summary>
        protected StringBuilder stringBuilder;
        /// <summary>
        /// Works out a subtree by wrapping it in a parameterless lambda that boxes the result to
        /// object, compiling it and calling it, so each call compiles a new delegate. The subtree
        /// must not use a lambda parameter, since the built lambda declares none.
        /// </summary>
        protected object GetValue(Expression member)
        {
            Expression<Func<object>> expression = Expression.Lambda<Func<object>>(Expression.Convert(member, typeof(object)));
            var method = expression.Compile();
            return method();
        }
        /// <summary>
        /// Returns the value of the node, converted to the underlying numeric type when the node's
        /// type is an enum or a nullable. Example: a node of type Color? holding an enum member
        /// backed by the int 2 is converted to Color, then to int, and 2 is returned.
        /// </summary>
        protected object GetValueEx(Expression node)
        {
            var constantValue = GetValue(node);

            // A null value is returned at once, because converting a null nullable to its
            // underlying type would throw InvalidOperationException.
            if (constantValue != null)
            {
                if (Nullable.GetUnderlyingType(node.Type) != null || node.Type.IsSubclassOf(typeof(Enum)))
                {
                    var valueType = node.Type;
                    var valueExpn = node;

                    // The nullable wrapper is removed first, so a nullable enum can still reach
                    // the enum step below.
                    if (Nullable.GetUnderlyingType(valueType) != null)
                    {
                        valueType = Nullable.GetUnderlyingType(valueType);
                        valueExpn = Expression.Convert(valueExpn, valueType);
                    }

                    if (valueType.IsSubclassOf(typeof(Enum)))
                    {
                        valueType = Enum.GetUnderlyingType(valueType);
                        valueExpn = Expression.Convert(valueExpn, valueType);
                    }

                    // The value is worked out a second time on the converted expression, so its
                    // boxed type is the underlying type and not the enum.
                    constantValue = GetValue(valueExpn);
                }
            }
            return constantValue;
        }
        /// <summary>
        /// Appends the SQL text of an operator, with spaces around it for binary operators. AndAlso
        /// and OrElse become AND and OR, while And and Or become the bitwise &amp; and |. Any other
        /// node type throws NotSupportedException.
        /// </summary>
        protected void HandleBinaryNodeType(ExpressionType nodeType)
        {
            switch (nodeType)
            {
                case ExpressionType.Add: stringBuilder.Append(" + "); break;
                case ExpressionType.AndAlso: stringBuilder.Append(" AND "); break;
                case ExpressionType.And: stringBuilder.Append(" & "); break;
                case ExpressionType.Divide: stringBuilder.Append(" / "); break;
                case ExpressionType.Equal: stringBuilder.Append(" = "); break;
                case ExpressionType.GreaterThan: stringBuilder.Append(" > "); break;
                case ExpressionType.GreaterThanOrEqual: stringBuilder.Append(" >= "); break;
                case ExpressionType.LessThan: stringBuilder.Append(" < "); break;
                case ExpressionType.Modulo: stringBuilder.Append(" % "); break;
                case ExpressionType.Multiply: stringBuilder.Append(" * "); break;
                case ExpressionType.LessThanOrEqual: stringBuilder.Append(" <= "); break;
                // Negate and Not are unary, but they are also mapped here; Negate is written
                // without spaces so that it joins its operand.
                case ExpressionType.Negate: stringBuilder.Append("-"); break;
                case ExpressionType.Not: stringBuilder.Append(" NOT "); break;
                case ExpressionType.NotEqual: stringBuilder.Append(" <> "); break;
                case ExpressionType.Or: stringBuilder.Append(" | "); break;
                case ExpressionType.OrElse: stringBuilder.Append(" OR "); break;
                case ExpressionType.Subtract: stringBuilder.Append(" - "); break;
                default: throw new NotSupportedException(string.Format("The binary operator '{0}' is not supported.", nodeType));
            }
        }
        /// <summary>
        /// True only when the node's type is Nullable&lt;T&gt; and HasNullValue finds its value
        /// null.
        /// </summary>
        protected bool IsNullableWithoutValue(Expression node)
        {
            bool isNullable = false;

            if (Nullable.GetUnderlyingType(node.Type) != null)
            {
                isNullable = HasNullValue(node);
            }

            return isNullable;
        }
        /// <summary>
        /// True only when the node's type is string and HasNullValue finds its value null.
        /// </summary>
        protected bool IsStringWithNullValue(Expression node)
        {
            bool isStringWithNullValue = false;

            if (node.Type == typeof(string))
            {
                isStringWithNullValue = HasNullValue(node);
            }

            return isStringWithNullValue;
        }
        /// <summary>
        /// Decides, without reading any record, whether the node is null: a null constant is null;
        /// a member of a constant, such as a captured local, is worked out with GetValue; a
        /// property or field reached through another member is worked out with GetValueEx; a unary
        /// node such as Convert is checked through its operand. Every other node, such as a column
        /// access on the lambda parameter, counts as not null.
        /// </summary>
        protected bool HasNullValue(Expression node)
        {
            bool hasNullValue = false;
            if ((node is ConstantExpression) && (node as ConstantExpression).Value == null)
            {
                hasNullValue = true;
            }
            else if ((node is MemberExpression) && (node as MemberExpression).Expression is ConstantExpression)
            {
                // The member of a constant is how a captured local variable appears in the tree,
                // so running the subtree yields its value.
                hasNullValue = GetValue(node) == null;
            }
            else if (node is MemberExpression memberExpression)
            {
                if ((memberExpression.Member.MemberType == MemberTypes.Property ||
                    memberExpression.Member.MemberType == MemberTypes.Field) &&
                    memberExpression.Expression is MemberExpression)
                {
                    // Returns at once, so nothing after this branch changes the result.
                    hasNullValue = GetValueEx(memberExpression) == null;

                    return hasNullValue;
                }
            }
            else if (node is UnaryExpression)
            {
                var unaryExpression = (node as UnaryExpression);
                // Example: the Convert that wraps a null int? compared with an int is looked
                // through, and the null operand is found.
                hasNullValue = HasNullValue(unaryExpression.Operand);
            }
            return hasNullValue;
        }
        /// <summary>
        /// Both entry points emit the same IS or IS NOT text.
        /// </summary>
        protected void HandleBinaryNullableWithoutValue(ExpressionType nodeType)
        {
            HandleNullableWithoutValue(nodeType);
        }
        protected void HandleBinaryStringWithNullValue(ExpressionType nodeType)
        {
            HandleNullableWithoutValue(nodeType);
        }
        /// <summary>
        /// Writes IS for Equal and IS NOT for NotEqual, so "x = NULL" becomes "x IS NULL". Any
        /// other operator with a null side throws, since ordering against NULL has no SQL meaning
        /// here.
        /// </summary>
        private void HandleNullableWithoutValue(ExpressionType nodeType)
        {
            switch (nodeType)
            {
                case ExpressionType.Equal: stringBuilder.Append(" IS "); break;
                case ExpressionType.NotEqual: stringBuilder.Append(" IS NOT "); break;
                default: throw new NotSupportedException(string.Format("The binary operator '{0}' is not supported in expressions that have a value of null.", nodeType));
            }
        }
        /// <summary>
        /// True only for Equal or NotEqual with an Enum.HasFlag call on either side.
        /// </summary>
        protected bool IsHasFlag(BinaryExpression node)
        {
            bool isHasFlag = false;

            if (node.NodeType == ExpressionType.Equal || node.NodeType == ExpressionType.NotEqual)
            {
                if (IsHasFlag(node.Left) || IsHasFlag(node.Right))
                {
                    isHasFlag = true;
                }
            }
            return isHasFlag;
        }
        /// <summary>
        /// Matches by method name and by System.Enum as the declaring type, so a HasFlag method on
        /// another type does not match.
        /// </summary>
        protected bool IsHasFlag(Expression node)
        {
            bool isHasFlag = false;

            if ((node is MethodCallExpression) && (node as MethodCallExpression).Method.Name == "HasFlag" && (node as MethodCallExpression).Method.DeclaringType == typeof(Enum))
            {
                isHasFlag = true;
            }

            return isHasFlag;
        }
        /// <summary>
        /// Writes the bitmask for the HasFlag side through the MethodCallExpression overload, then
        /// compares it with the flag value. Example with flag value 4: x.Flags.HasFlag(F) == true
        /// or != false writes "(col &amp; 4) = 4", while == false or != true writes "(col &amp; 4)
        /// &lt;&gt; 4".
        /// </summary>
        protected void HandleHasFlag(BinaryExpression node)
        {
            int intValue;
            if (IsHasFlag(node.Left))
            {
                HandleHasFlag(node.Left as MethodCallExpression, out intValue);
            }
            else if (IsHasFlag(node.Right))
            {
                HandleHasFlag(node.Right as MethodCallExpression, out intValue);
            }
            else
            {
                throw new NotSupportedException();
            }

            // With no constant or captured variable on either side the comparison is treated as
            // being against true.
            bool compareWithTrue = true;
            // The constant or captured side must hold a bool, or the cast throws
            // InvalidCastException.
            if (node.Left is ConstantExpression || (node.Left is MemberExpression && (node.Left as MemberExpression).Expression is ConstantExpression))
            {
                compareWithTrue = (bool)GetValue(node.Left);
            }
            else if (node.Right is ConstantExpression || (node.Right is MemberExpression && (node.Right as MemberExpression).Expression is ConstantExpression))
            {
                compareWithTrue = (bool)GetValue(node.Right);
            }

            // Equal with true and NotEqual with false both mean the flag is set.
            if (
                (node.NodeType == ExpressionType.Equal && compareWithTrue == true) ||
                (node.NodeType == ExpressionType.NotEqual && compareWithTrue == false)
                )
            {
                stringBuilder.Append(string.Format(" = {0}", intValue));
            }
            else if (
                (node.NodeType == ExpressionType.Equal && compareWithTrue == false) ||
                (node.NodeType == ExpressionType.NotEqual && compareWithTrue == true)
                )
            {
                // Equal with false and NotEqual with true both mean the flag is clear.
                stringBuilder.Append(string.Format(" <> {0}", intValue));
            }
        }
        /// <summary>
        /// Writes the masked value for receiver.HasFlag(flag) and returns the flag as an int for
        /// the caller to compare against. The receiver must be a member access and the argument
        /// must be a constant wrapped in a conversion, as the compiler builds when an enum is
        /// passed as Enum.
        /// </summary>
        protected void HandleHasFlag(MethodCallExpression node, out int intValue)
        {
            if (node.Object is MemberExpression)
            {
                var member = node.Object as MemberExpression;
                // The constant must unbox to int, so the enum's underlying type must be int; any
                // other argument shape throws during the casts.
                intValue = (int)((node.Arguments[0] as UnaryExpression).Operand as ConstantExpression).Value;
                // A member named CombinedFlags is not written as a column: a fixed expression over
                // the OriginalFlags and ModifiedFlagsBits columns is written instead, with the
                // flag value put in twice.
                if (member.Member.Name == "CombinedFlags")
                {
                    stringBuilder.Append(string.Format("((OriginalFlags & {0}) | ((ModifiedFlagsBits) & {1})) & ~((ModifiedFlagsBits & 0x7FFFFFFF) >> 16)", intValue, intValue));
                }
                else
                {
                    // Example: member Status with flag value 4 writes "(" followed by the escaped
                    // Status name, " & 4" and ")".
                    stringBuilder.Append(string.Format("({0} & {1})", member.Member.Name.AsEscapedSQLParameterName(), intValue));
                }
            }
            else
            {
                throw new NotSupportedException("The method call '" + node.Method.Name + "' is not supported.");
            }
        }
        /// <summary>
        /// Matches ToLower declared on string; the overload is not checked, so a call with a
        /// culture argument also matches.
        /// </summary>
        protected bool IsStringToLower(MethodCallExpression node)
        {
            bool isStringToLower = false;

            if (node.Method.Name == "ToLower" && node.Method.DeclaringType == typeof(string))
            {
                isStringToLower = true;
            }

            return isStringToLower;
        }
        /// <summary>
        /// The receiver is visited inside the parentheses, so the subclass's VisitMember writes the
        /// column name there.
        /// </summary>
        protected void HandleStringToLower(MethodCallExpression node)
        {
            stringBuilder.Append("LOWER(");
            Visit(node.Object);
            stringBuilder.Append(")");
        }
        /// <summary>
        /// Matches ToUpper declared on string; the overload is not checked, so a call with a
        /// culture argument also matches.
        /// </summary>
        protected bool IsStringToUpper(MethodCallExpression node)
        {
            bool isStringToUpper = false;

            if (node.Method.Name == "ToUpper" && node.Method.DeclaringType == typeof(string))
            {
                isStringToUpper = true;
            }

            return isStringToUpper;
        }
        /// <summary>
        /// The receiver is visited inside the parentheses, so the subclass's VisitMember writes the
        /// column name there.
        /// </summary>
        protected void HandleStringToUpper(MethodCallExpression node)
        {
            stringBuilder.Append("UPPER(");
            Visit(node.Object);
            stringBuilder.Append(")");
        }
    }
}
