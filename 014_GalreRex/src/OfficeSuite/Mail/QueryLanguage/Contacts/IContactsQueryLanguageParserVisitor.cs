namespace OfficeSuite.Mail.QueryLanguage.Contacts {
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
/// <summary>
/// This interface defines a complete generic visitor for a parse tree produced
/// by <see cref="ContactsQueryLanguageParser"/>.
/// </summary>
/// <typeparam name="Result">The return type of the visit operation. Use <see cref="object"/> for
/// operations with no return type.</typeparam>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
[System.CLSCompliant(false)]
public interface IContactsQueryLanguageParserVisitor<Result> : IParseTreeVisitor<Result> {
	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.organizerQueryLanguage"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitOrganizerQueryLanguage([NotNull] ContactsQueryLanguageParser.OrganizerQueryLanguageContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.searchCondition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSearchCondition([NotNull] ContactsQueryLanguageParser.SearchConditionContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.searchConditionAnd"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSearchConditionAnd([NotNull] ContactsQueryLanguageParser.SearchConditionAndContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.searchConditionNot"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSearchConditionNot([NotNull] ContactsQueryLanguageParser.SearchConditionNotContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitExpr([NotNull] ContactsQueryLanguageParser.ExprContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.valueExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitValueExpr([NotNull] ContactsQueryLanguageParser.ValueExprContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.field"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitField([NotNull] ContactsQueryLanguageParser.FieldContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.comparisonOperator"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitComparisonOperator([NotNull] ContactsQueryLanguageParser.ComparisonOperatorContext context);

	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitValue([NotNull] ContactsQueryLanguageParser.ValueContext context);
}
} // namespace OfficeSuite.Mail.QueryLanguage.Contacts
