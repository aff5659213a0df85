namespace OfficeSuite.Mail.QueryLanguage.Mail {
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
/// <summary>
/// This interface defines a complete generic visitor for a parse tree produced
/// by <see cref="MailQueryLanguageParser"/>.
/// </summary>
/// <typeparam name="Result">The return type of the visit operation. Use <see cref="object"/> for
/// operations with no return type.</typeparam>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
[System.CLSCompliant(false)]
public interface IMailQueryLanguageParserVisitor<Result> : IParseTreeVisitor<Result> {
	/// <summary>
	/// Visit a parse tree produced by <see cref="MailQueryLanguageParser.organizerQueryLanguage"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitOrganizerQueryLanguage([NotNull] MailQueryLanguageParser.OrganizerQueryLanguageContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="MailQueryLanguageParser.searchCondition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSearchCondition([NotNull] MailQueryLanguageParser.SearchConditionContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="MailQueryLanguageParser.searchConditionAnd"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSearchConditionAnd([NotNull] MailQueryLanguageParser.SearchConditionAndContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="MailQueryLanguageParser.searchConditionNot"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSearchConditionNot([NotNull] MailQueryLanguageParser.SearchConditionNotContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="MailQueryLanguageParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitExpr([NotNull] MailQueryLanguageParser.ExprContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="MailQueryLanguageParser.valueExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitValueExpr([NotNull] MailQueryLanguageParser.ValueExprContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="MailQueryLanguageParser.field"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitField([NotNull] MailQueryLanguageParser.FieldContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="MailQueryLanguageParser.comparisonOperator"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitComparisonOperator([NotNull] MailQueryLanguageParser.ComparisonOperatorContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="MailQueryLanguageParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitValue([NotNull] MailQueryLanguageParser.ValueContext context);
}
} // namespace OfficeSuite.Mail.QueryLanguage.Mail
