namespace OfficeSuite.Mail.QueryLanguage.Calendar {
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
/// <summary>
/// This interface defines a complete generic visitor for a parse tree produced
/// by <see cref="CalendarQueryLanguageParser"/>.
/// </summary>
/// <typeparam name="Result">The return type of the visit operation. Use <see cref="object"/> for
/// operations with no return type.</typeparam>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
[System.CLSCompliant(false)]
public interface ICalendarQueryLanguageParserVisitor<Result> : IParseTreeVisitor<Result> {
	/// <summary>
	/// Visit a parse tree produced by <see cref="CalendarQueryLanguageParser.organizerQueryLanguage"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitOrganizerQueryLanguage([NotNull] CalendarQueryLanguageParser.OrganizerQueryLanguageContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="CalendarQueryLanguageParser.searchCondition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSearchCondition([NotNull] CalendarQueryLanguageParser.SearchConditionContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="CalendarQueryLanguageParser.searchConditionAnd"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSearchConditionAnd([NotNull] CalendarQueryLanguageParser.SearchConditionAndContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="CalendarQueryLanguageParser.searchConditionNot"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSearchConditionNot([NotNull] CalendarQueryLanguageParser.SearchConditionNotContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="CalendarQueryLanguageParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitExpr([NotNull] CalendarQueryLanguageParser.ExprContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="CalendarQueryLanguageParser.valueExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitValueExpr([NotNull] CalendarQueryLanguageParser.ValueExprContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="CalendarQueryLanguageParser.field"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitField([NotNull] CalendarQueryLanguageParser.FieldContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="CalendarQueryLanguageParser.comparisonOperator"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitComparisonOperator([NotNull] CalendarQueryLanguageParser.ComparisonOperatorContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="CalendarQueryLanguageParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitValue([NotNull] CalendarQueryLanguageParser.ValueContext context);
}
} // namespace OfficeSuite.Mail.QueryLanguage.Calendar
