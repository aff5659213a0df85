/*
 * Turns a property selector expression into an escaped column name held in its own StringBuilder.
 * Only property accesses are written; fields and anonymous-type projections throw
 * NotSupportedException. Text builds up across Translate calls on the same instance, so each
 * expression needs a new translator.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace OfficeSuite.Storage.Translators
{
    internal class SelectExpressionTranslator:QueryVisitorBase
    {
        public SelectExpressionTranslator()
        {
            stringBuilder = new StringBuilder();
        }

        /// <summary>
        /// Example: for x =&gt; x.Title the lambda body reaches VisitMember and the escaped Title
        /// name is returned; the lambda parameter writes no text.
        /// </summary>
        public string Translate(Expression expression)
        {
            Visit(expression);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// The inner expression is not visited, so for x.A.B only B is written.
        /// </summary>
        protected override Expression VisitMember(MemberExpression node)
        {
            if (node.Member is PropertyInfo)
                stringBuilder.Append(node.Member.Name.AsEscapedSQLParameterName());
            else
                throw new NotSupportedException(string.Format("The given expression is not supported: {0}", node.Expression));

            return node;
        }

        /// <summary>
        /// Rejects projections such as x =&gt; new { x.A, x.B }, since the translator writes one
        /// column at a time.
        /// </summary>
        protected override Expression VisitNew(NewExpression node)
        {
            throw new NotSupportedException("The 'new' expression is not supported.");
        }
    }
}
