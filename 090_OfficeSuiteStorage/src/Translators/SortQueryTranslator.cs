/*
 * Appends an ORDER BY clause to a StringBuilder supplied by the caller, then returns all of that
 * builder's text, including whatever it held before. Each sort entry is visited into a column
 * expression followed by its direction's description, with entries separated by commas. Members
 * become escaped column names, HasAttachments becomes a count test, HasFlag becomes a mask
 * comparison, and binary operands are parenthesised with IS or IS NOT for null sides. The
 * isFirstHandled flag stays on the instance, so a second Translate call on the same translator
 * writes no ORDER BY keyword.
 */
using OfficeSuite.Framework;
using OfficeSuite.Storage.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace OfficeSuite.Storage.Translators
{
    internal class SortQueryTranslator: QueryVisitorBase
    {
        /// <summary>
        /// Set by the first entry written and never reset, so it decides between " ORDER BY " and
        /// ", " across every call on this instance.
        /// </summary>
        private bool isFirstHandled;

        /// <summary>
        /// An empty sequence appends nothing and returns the builder's current text unchanged.
        /// </summary>
        public string Translate(IEnumerable<SortExpressionMetadata> expressionMetadatas, StringBuilder stringBuilder)
        {
            this.stringBuilder = stringBuilder;

            // Example: entries for Title and then Created write " ORDER BY " with the Title column
            // and its direction, then ", " with the Created column and its direction; the
            // direction text comes from GetDescription.
            foreach (var md in expressionMetadatas)
            {
                if (!isFirstHandled)
                {
                    stringBuilder.Append(" ORDER BY ");
                    isFirstHandled = true;
                }
                else
                {
                    stringBuilder.Append(", ");
                }

                // Visiting writes the key into the shared builder, so the direction must be
                // appended only after it.
                Visit(md.Expression);
                stringBuilder.Append(" " + md.SortDirection.GetDescription());
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Writes the member's column name without visiting its inner expression, so for x.A.B only
        /// B is written.
        /// </summary>
        protected override Expression VisitMember(MemberExpression node)
        {
            // HasAttachments is sorted by the condition "AttachmentsCountCache > 0" instead of by
            // a column of that name.
            if (node is MemberExpression expConstant && expConstant.Member.Name.Equals("HasAttachments"))
            {
                stringBuilder.Append("AttachmentsCountCache > 0");
            }
            else
            {
                stringBuilder.Append(node.Member.Name.AsEscapedSQLParameterName());
            }

            return node;
        }

        /// <summary>
        /// Writes constants as SQL literals: non-null values through GetValueEx, so enums come out
        /// as numbers, and null nullables or strings as NULL. A null of any other type throws
        /// NotSupportedException.
        /// </summary>
        protected override Expression VisitConstant(ConstantExpression node)
        {
            if (node.Value != null)
            {
                var constantValue = GetValueEx(node);

                // The value is appended with its default text form, so a string constant is
                // written without quotes.
                stringBuilder.Append(constantValue);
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

        /// <summary>
        /// Only Not and Convert are handled; any other unary node throws NotSupportedException.
        /// </summary>
        protected override Expression VisitUnary(UnaryExpression node)
        {
            switch (node.NodeType)
            {
                case ExpressionType.Not:
                    stringBuilder.Append(" NOT ");
                    Visit(node.Operand);
                    break;
                // Conversions add no SQL, so a key wrapped in a conversion, such as a value-type
                // key boxed to object, is written as its operand.
                case ExpressionType.Convert:
                    Visit(node.Operand);
                    break;
                default:
                    throw new NotSupportedException(string.Format("The unary operator '{0}' is not supported", node.NodeType));
            }

            return node;
        }

        /// <summary>
        /// Supports HasFlag, ToLower and ToUpper; any other method throws NotSupportedException.
        /// </summary>
        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            if (IsHasFlag(node))
            {
                // A bare HasFlag call has no comparison around it, so " = flag" is added here to
                // turn the mask into a true or false test, for example "(col & 4) = 4".
                HandleHasFlag(node, out int intValue);

                stringBuilder.Append(string.Format(" = {0}", intValue));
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

        /// <summary>
        /// Puts every binary node in parentheses, so nested operators keep their grouping in SQL.
        /// HasFlag comparisons go to the base handler and everything else goes to HandleBinary.
        /// </summary>
        protected override Expression VisitBinary(BinaryExpression node)
        {
            stringBuilder.Append("(");

            if (IsHasFlag(node))
            {
                HandleHasFlag(node);
            }
            else
            {
                HandleBinary(node);
            }

            stringBuilder.Append(")");
            return node;
        }

        /// <summary>
        /// Writes left operand, operator and right operand in that order. When either side is a
        /// null nullable or a null string, IS or IS NOT replaces the operator; for example x.Name
        /// == null writes the Name column, " IS " and "NULL".
        /// </summary>
        private void HandleBinary(BinaryExpression node)
        {
            Visit(node.Left);

            // Both sides are checked, so null may stand on either side of the comparison.
            if (IsNullableWithoutValue(node.Left) || IsNullableWithoutValue(node.Right))
            {
                HandleBinaryNullableWithoutValue(node.NodeType);
            }
            else if (IsStringWithNullValue(node.Left) || IsStringWithNullValue(node.Right))
            {
                HandleBinaryNullableWithoutValue(node.NodeType);
            }
            else
            {
                HandleBinaryNodeType(node.NodeType);
            }

            Visit(node.Right);
        }
    }
}
