/*
 * Converts the sort expressions of a message query into an in-memory comparer, so message
 * summaries can be ordered the way the query describes. Translate walks the sort expressions in
 * order and asks GetComparer for each one. GetComparer recognizes a fixed set of shapes: direct
 * member access, HasFlag or ToLower/ToUpper calls, and HasFlag compared with a bool constant. An
 * ascending id comparer is always appended last.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.Core.Comparers;
using GalreRex.Storage.Data;
using GalreRex.Storage.Enums;

namespace GalreRex.Mail.Wpf.Core.Translators
{
    public class ComparerTranslator
    {
        /// <summary>
        /// Each sort expression must be a lambda; anything else throws NotSupportedException.
        /// Comparers are added in the query's sort order, and with no sort expressions the result
        /// holds only the id comparer.
        /// </summary>
        public IComparer<IMailMessageSummaryLight> Translate(IQuery<IMailMessageSummaryLight> query)
        {
            var comparers = new List<IComparer<IMailMessageSummaryLight>>();
            foreach (var sortExpressionMetadata in query.SortExpressions)
            {
                var expr = (sortExpressionMetadata.Expression as LambdaExpression)?.Body;

                if (expr != null)
                {
                    comparers.Add(GetComparer(expr, sortExpressionMetadata.SortDirection));
                }
                else
                {
                    throw new NotSupportedException("Expression of type '" + sortExpressionMetadata.Expression.GetType().Name + "' is not supported.");
                }
            }

            // Placed after every requested key, so ties among those keys can fall through to
            // ascending id.
            comparers.Add(new IdComparer(SortDirection.Ascending));

            return new AggregateComparer(comparers);
        }

        /// <summary>
        /// Maps one lambda body to a comparer and throws when no known shape matches, so an
        /// unsupported sort never yields a null comparer.
        /// </summary>
        private IComparer<IMailMessageSummaryLight> GetComparer(Expression expr, SortDirection sortDirection)
        {
            IComparer<IMailMessageSummaryLight> result = null;

            // MemberExpression
            if (expr is MemberExpression memberExpression)
            {
                // Only these five member names are recognized; any other member leaves result null
                // and ends in the exception below. False is passed for plain member access, and
                // true when the same member is wrapped in ToLower or ToUpper.
                switch (memberExpression.Member.Name)
                {
                    case "UtcDeliveryDate":
                        result = new DateComparer(sortDirection);
                        break;
                    case "Subject":
                        result = new SubjectComparer(sortDirection, false);
                        break;
                    case "SenderCache":
                        result = new FromComparer(sortDirection, false);
                        break;
                    case "ToCache":
                        result = new ToComparer(sortDirection, false);
                        break;
                    case "HasAttachments":
                        result = new HasAttachmentsComparer(sortDirection);
                        break;
                }
            }

            // MethodCallExpression
            if (expr is MethodCallExpression methodCallExpression)
            {
                switch (methodCallExpression.Method.Name)
                {
                    case "HasFlag":
                        // Only Enum.HasFlag on a member named CombinedFlags counts. The argument
                        // is expected as a conversion node around a constant, and a different
                        // shape makes the int cast throw. The unwrapped value is matched against
                        // Drafts, Flagged and Seen, and any other flag leaves result null.
                        if (methodCallExpression.Method.DeclaringType == typeof(Enum))
                        {
                            var memberExpr = methodCallExpression.Object as MemberExpression;
                            if (memberExpr != null && memberExpr.Member.Name == "CombinedFlags")
                            {
                                int flag = (int)((((methodCallExpression.Arguments[0] as UnaryExpression)?.Operand)
                                    as ConstantExpression)?.Value);
                                if (flag == (int)FolderFlags.Drafts)
                                    result = new IsDraftComparer(sortDirection);
                                else if (flag == (int)FolderFlags.Flagged)
                                    result = new IsFlaggedComparer(sortDirection);
                                else if (flag == (int)FolderFlags.Seen)
                                    result = new IsSeenComparer(sortDirection);
                            }
                        }
                        break;
                    case "ToLower":
                    case "ToUpper":
                        // ToLower and ToUpper on string are handled alike: both map Subject,
                        // SenderCache and ToCache to the same comparers with true as the second
                        // argument.
                        if (methodCallExpression.Method.DeclaringType == typeof(string))
                        {
                            var member = methodCallExpression.Object as MemberExpression;
                            if (member != null)
                            {
                                switch (member.Member.Name)
                                {
                                    case "Subject":
                                        result = new SubjectComparer(sortDirection, true);
                                        break;
                                    case "SenderCache":
                                        result = new FromComparer(sortDirection, true);
                                        break;
                                    case "ToCache":
                                        result = new ToComparer(sortDirection, true);
                                        break;
                                }
                            }
                        }
                        break;
                }
            }

            // BinaryExpression
            if (expr is BinaryExpression binaryExpression)
            {
                // Covers comparisons such as m.CombinedFlags.HasFlag(FolderFlags.Seen) == true,
                // with the HasFlag call on the left and a bool constant on the right; a constant
                // on the left is not matched.
                var leftMethodCall = binaryExpression.Left as MethodCallExpression;
                var rightConstantExpression = binaryExpression.Right as ConstantExpression;

                if (leftMethodCall != null &&
                    rightConstantExpression != null &&
                    rightConstantExpression.Type == typeof(bool))
                {
                    switch (leftMethodCall.Method.Name)
                    {
                        case "HasFlag":
                            if (leftMethodCall.Object is MemberExpression memberExpr && memberExpr.Member.Name == "CombinedFlags")
                            {
                                var flag = (int)((
                                    (leftMethodCall.Arguments[0] as UnaryExpression)
                                    ?.Operand as ConstantExpression)?.Value
                                );

                                var comparerValue = (bool)rightConstantExpression.Value;
                                var exprType = binaryExpression.NodeType;

                                // A comparison that keeps HasFlag's meaning, == true or != false,
                                // uses the flag comparer directly, and every other case, such as
                                // == false or != true, wraps it in InversedComparer. For example,
                                // HasFlag(FolderFlags.Seen) == false yields InversedComparer over
                                // IsSeenComparer with the same direction.
                                if ((comparerValue && exprType == ExpressionType.Equal) || (!comparerValue && exprType == ExpressionType.NotEqual))
                                {
                                    if (flag == (int)FolderFlags.Drafts)
                                    {
                                        result = new IsDraftComparer(sortDirection);
                                    }
                                    else if (flag == (int)FolderFlags.Flagged)
                                    {
                                        result = new IsFlaggedComparer(sortDirection);
                                    }
                                    else if (flag == (int)FolderFlags.Seen)
                                    {
                                        result = new IsSeenComparer(sortDirection);
                                    }
                                }
                                else
                                {
                                    if (flag == (int)FolderFlags.Drafts)
                                    {
                                        result = new InversedComparer(new IsDraftComparer(sortDirection));
                                    }
                                    else if (flag == (int)FolderFlags.Flagged)
                                    {
                                        result = new InversedComparer(new IsFlaggedComparer(sortDirection));
                                    }
                                    else if (flag == (int)FolderFlags.Seen)
                                    {
                                        result = new InversedComparer(new IsSeenComparer(sortDirection));
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            // Reached with null when the expression's node type, member name, method or flag is
            // not among those handled above.
            if (result == null)
            {
                throw new Exception("Could not find comparer for the given expression.");
            }

            return result;
        }
    }
}
