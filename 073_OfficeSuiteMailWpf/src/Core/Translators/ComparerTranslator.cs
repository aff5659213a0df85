/*
 * Converts a query's sort expressions into one comparer for message summaries by recognizing the
 * shape of each expression. The accepted shapes are a plain property access, a HasFlag call on
 * CombinedFlags, a ToLower or ToUpper call on a text property, or HasFlag compared with a boolean.
 * Each sort key gets its own comparer, and the list is wrapped in an AggregateComparer. An
 * expression that cannot be mapped throws.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core.Comparers;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Storage.Data;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Mail.Wpf.Core.Translators
{
	public class ComparerTranslator
	{
		public IComparer<IMailMessageSummaryLight> Translate(IQuery<IMailMessageSummaryLight> query)
		{
			var comparers = new List<IComparer<IMailMessageSummaryLight>>();

			// Sort expressions are turned into comparers in query order, and a non-lambda
			// expression throws NotSupportedException.
			foreach (var sortExpressionMetadata in query.SortExpressions)
			{
				if (sortExpressionMetadata.Expression is LambdaExpression lambdaExpression && lambdaExpression.Body is Expression body)
				{
					comparers.Add(this.GetComparer(body, sortExpressionMetadata.SortDirection));
				}
				else
				{
					throw new NotSupportedException("Expression of type '" + sortExpressionMetadata.Expression.GetType().Name + "' is not supported.");
				}
			}

			// ORDER BY Id
			comparers.Add(new IdComparer(Framework.SortDirection.Ascending));

			// Id ascending is always the last comparer in the list, even when the query has no
			// sort expressions.
			return new AggregateComparer(comparers);
		}

		/// <summary>
		/// The three shape checks are separate ifs, but an expression has only one node type, so at
		/// most one of them sets comparer.
		/// </summary>
		private IComparer<IMailMessageSummaryLight> GetComparer(Expression expr, SortDirection sortDirection)
		{
			IComparer<IMailMessageSummaryLight> comparer = null;

			if (expr is MemberExpression memberExpression)
			{
				var propertyName = memberExpression.Member.Name;

				switch (propertyName)
				{
					case "UtcDeliveryDate":
						comparer = new DateComparer(sortDirection);
						break;
					// Plain Subject, SenderCache and ToCache accesses pass false as the second
					// argument, while the same properties wrapped in string ToLower or ToUpper
					// pass true.
					case "Subject":
						comparer = new SubjectComparer(sortDirection, false);
						break;
					case "SenderCache":
						comparer = new FromComparer(sortDirection, false);
						break;
					case "ToCache":
						comparer = new ToComparer(sortDirection, false);
						break;
					case "HasAttachments":
						comparer = new HasAttachmentsComparer(sortDirection);
						break;
					case "Size":
						comparer = new SizeComparer(sortDirection);
						break;
					case "Importance":
						comparer = new ImportanceComparer(sortDirection);
						break;
				}
			}

			if (expr is MethodCallExpression methodCallExpression)
			{
				var methodName = methodCallExpression.Method.Name;

				switch (methodName)
				{
					case "HasFlag":

						// Only Enum.HasFlag is recognized; a HasFlag from any other type leaves
						// comparer null and ends in the exception below.
						if (methodCallExpression.Method.DeclaringType != typeof(Enum))
						{
							break;
						}

						// Operand of type MailMessageFlags
						if ((methodCallExpression.Object as MemberExpression) is MemberExpression operand
							&& operand.Member.Name == "CombinedFlags")
						{
							// The argument is read as a constant inside a conversion node, the
							// form an enum value takes when boxed to Enum in an expression tree.
							// Values other than 16, 4 and 1 leave comparer null.
							var value = (int)((methodCallExpression.Arguments[0] as UnaryExpression).Operand as ConstantExpression).Value;

							switch (value)
							{
								case 16:
									comparer = new IsDraftComparer(sortDirection);
									break;

								case 4:
									comparer = new IsFlaggedComparer(sortDirection);
									break;

								case 1:
									comparer = new IsSeenComparer(sortDirection);
									break;
							}

							break;
						}

						break;

					case "ToLower":
					case "ToUpper":
						if (methodCallExpression.Method.DeclaringType != typeof(string))
						{
							break;
						}

						var callerMember = methodCallExpression.Object as MemberExpression;

						if (callerMember == null)
						{
							break;
						}

						switch (callerMember.Member.Name)
						{
							case "Subject":
								comparer = new SubjectComparer(sortDirection, true);
								break;
							case "SenderCache":
								comparer = new FromComparer(sortDirection, true);
								break;
							case "ToCache":
								comparer = new ToComparer(sortDirection, true);
								break;
						}

						break;
				}
			}

			if (expr is BinaryExpression binaryExpression)
			{
				if (binaryExpression.Left is MethodCallExpression leftMethod && binaryExpression.Right is ConstantExpression right)
				{
					if (right.Type == typeof(bool) && leftMethod.Method.Name == "HasFlag")
					{
						if (leftMethod.Object is MemberExpression memberExpr && memberExpr.Member.Name == "CombinedFlags")
						{
							var flags = (int)((leftMethod.Arguments[0] as UnaryExpression).Operand as ConstantExpression).Value;
							var value = (bool)right.Value;
							var nodeType = binaryExpression.NodeType;

							// HasFlag(...) == true and HasFlag(...) != false use the plain
							// comparer, while == false and != true wrap it in InversedComparer.
							// For example, HasFlag with value 4 compared == false yields
							// InversedComparer around IsFlaggedComparer.
							if (value == true && nodeType == ExpressionType.Equal || value == false && nodeType == ExpressionType.NotEqual)
							{
								if (flags == 16)
								{
									comparer = new IsDraftComparer(sortDirection);
								}
								else if (flags == 4)
								{
									comparer = new IsFlaggedComparer(sortDirection);
								}
								else if (flags == 1)
								{
									comparer = new IsSeenComparer(sortDirection);
								}
							}
							else
							{
								if (flags == 16)
								{
									comparer = new InversedComparer(new IsDraftComparer(sortDirection));
								}
								else if (flags == 4)
								{
									comparer = new InversedComparer(new IsFlaggedComparer(sortDirection));
								}
								else if (flags == 1)
								{
									comparer = new InversedComparer(new IsSeenComparer(sortDirection));
								}
							}
						}
					}
				}
			}

			// This is reached for unlisted property or method names, unsupported flag values, and
			// binary shapes other than HasFlag compared with a bool constant.
			if (comparer == null)
			{
				throw new Exception("Could not find comparer for the given expression.");
			}

			return comparer;
		}
	}
}
