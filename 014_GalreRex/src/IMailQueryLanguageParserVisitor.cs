using System;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
[System.CLSCompliant(false)]
public interface IMailQueryLanguageParserVisitor<Result> : IParseTreeVisitor<Result> {
	Result VisitOrganizerQueryLanguage([NotNull] MailQueryLanguageParser.OrganizerQueryLanguageContext context);
	Result VisitSearchCondition([NotNull] MailQueryLanguageParser.SearchConditionContext context);
	Result VisitSearchConditionAnd([NotNull] MailQueryLanguageParser.SearchConditionAndContext context);
	Result VisitSearchConditionNot([NotNull] MailQueryLanguageParser.SearchConditionNotContext context);
	Result VisitExpr([NotNull] MailQueryLanguageParser.ExprContext context);
	Result VisitValueExpr([NotNull] MailQueryLanguageParser.ValueExprContext context);
	Result VisitField([NotNull] MailQueryLanguageParser.FieldContext context);
	Result VisitComparisonOperator([NotNull] MailQueryLanguageParser.ComparisonOperatorContext context);
	Result VisitValue([NotNull] MailQueryLanguageParser.ValueContext context);
}
