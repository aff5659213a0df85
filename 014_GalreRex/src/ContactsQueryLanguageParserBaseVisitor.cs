using System;
using System.Numerics;
using Antlr4.Runtime.Misc;
using DFA = Antlr4.Runtime.Dfa.DFA;

using IToken = Antlr4.Runtime.IToken;

/// <summary>
/// This class provides an empty implementation of <see cref="IContactsQueryLanguageParserVisitor{Result}"/>,
/// which can be extended to create a visitor which only needs to handle a subset
/// of the available methods.
/// </summary>
/// <typeparam name="Result">
/// The return type of the visit operation. Use <see cref="object"/> for
/// operations with no return type.
/// </typeparam>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
[System.Diagnostics.DebuggerNonUserCode]
[System.CLSCompliant(false)]
public class ContactsQueryLanguageParserBaseVisitor<Result> : Antlr4.Runtime.Tree.AbstractParseTreeVisitor<Result>, IContactsQueryLanguageParserVisitor<Result> {
	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.organizerQueryLanguage"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <return>The visitor result.</return>
	public virtual Result VisitOrganizerQueryLanguage([NotNull] ContactsQueryLanguageParser.OrganizerQueryLanguageContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.searchCondition"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <return>The visitor result.</return>
	public virtual Result VisitSearchCondition([NotNull] ContactsQueryLanguageParser.SearchConditionContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.searchConditionAnd"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <return>The visitor result.</return>
	public virtual Result VisitSearchConditionAnd([NotNull] ContactsQueryLanguageParser.SearchConditionAndContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.searchConditionNot"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <return>The visitor result.</return>
	public virtual Result VisitSearchConditionNot([NotNull] ContactsQueryLanguageParser.SearchConditionNotContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.expr"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <return>The visitor result.</return>
	public virtual Result VisitExpr([NotNull] ContactsQueryLanguageParser.ExprContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.valueExpr"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <return>The visitor result.</return>
	public virtual Result VisitValueExpr([NotNull] ContactsQueryLanguageParser.ValueExprContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.field"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <return>The visitor result.</return>
	public virtual Result VisitField([NotNull] ContactsQueryLanguageParser.FieldContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.comparisonOperator"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <return>The visitor result.</return>
	public virtual Result VisitComparisonOperator([NotNull] ContactsQueryLanguageParser.ComparisonOperatorContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="ContactsQueryLanguageParser.value"/>.
	/// <para>
	/// The default implementation returns the result of calling
	/// <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/> on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <return>The visitor result.</return>
	public virtual Result VisitValue([NotNull] ContactsQueryLanguageParser.ValueContext context) { return VisitChildren(context); }
}
