using System.CodeDom.Compiler;
using System.Diagnostics;
using Antlr4.Runtime.Misc;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
[System.Diagnostics.DebuggerNonUserCode]
[System.CLSCompliant(false)]
public class MailQueryLanguageParserBaseVisitor<Result> : Antlr4.Runtime.Tree.AbstractParseTreeVisitor<Result>, IMailQueryLanguageParserVisitor<Result>
{
    /// <summary>
    /// Visit a parse tree produced by <see cref="MailQueryLanguageParser.organizerQueryLanguage"/>.
    /// <para>
    /// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
    /// on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitOrganizerQueryLanguage([NotNull] MailQueryLanguageParser.OrganizerQueryLanguageContext context)
    {
        return VisitChildren(context);
    }

    /// <summary>
    /// Visit a parse tree produced by <see cref="MailQueryLanguageParser.searchCondition"/>.
    /// <para>
    /// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
    /// on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitSearchCondition([NotNull] MailQueryLanguageParser.SearchConditionContext context)
    {
        return VisitChildren(context);
    }

    /// <summary>
    /// Visit a parse tree produced by <see cref="MailQueryLanguageParser.searchConditionAnd"/>.
    /// <para>
    /// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
    /// on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitSearchConditionAnd([NotNull] MailQueryLanguageParser.SearchConditionAndContext context)
    {
        return VisitChildren(context);
    }

    /// <summary>
    /// Visit a parse tree produced by <see cref="MailQueryLanguageParser.searchConditionNot"/>.
    /// <para>
    /// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
    /// on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitSearchConditionNot([NotNull] MailQueryLanguageParser.SearchConditionNotContext context)
    {
        return VisitChildren(context);
    }

    /// <summary>
    /// Visit a parse tree produced by <see cref="MailQueryLanguageParser.expr"/>.
    /// <para>
    /// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
    /// on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitExpr([NotNull] MailQueryLanguageParser.ExprContext context)
    {
        return VisitChildren(context);
    }

    /// <summary>
    /// Visit a parse tree produced by <see cref="MailQueryLanguageParser.valueExpr"/>.
    /// <para>
    /// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
    /// on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitValueExpr([NotNull] MailQueryLanguageParser.ValueExprContext context)
    {
        return VisitChildren(context);
    }

    /// <summary>
    /// Visit a parse tree produced by <see cref="MailQueryLanguageParser.field"/>.
    /// <para>
    /// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
    /// on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitField([NotNull] MailQueryLanguageParser.FieldContext context)
    {
        return VisitChildren(context);
    }

    /// <summary>
    /// Visit a parse tree produced by <see cref="MailQueryLanguageParser.comparisonOperator"/>.
    /// <para>
    /// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
    /// on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitComparisonOperator([NotNull] MailQueryLanguageParser.ComparisonOperatorContext context)
    {
        return VisitChildren(context);
    }

    /// <summary>
    /// Visit a parse tree produced by <see cref="MailQueryLanguageParser.value"/>.
    /// <para>
    /// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
    /// on <paramref name="context"/>.
    /// </para>
    /// </summary>
    /// <param name="context">The parse tree.</param>
    /// <return>The visitor result.</return>
    public virtual Result VisitValue([NotNull] MailQueryLanguageParser.ValueContext context)
    {
        return VisitChildren(context);
    }
}
