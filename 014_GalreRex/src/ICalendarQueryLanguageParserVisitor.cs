using System;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
[System.CLSCompliant(false)]
public interface ICalendarQueryLanguageParserVisitor<Result> : IParseTreeVisitor<Result> {
	Result VisitOrganizerQueryLanguage([NotNull] CalendarQueryLanguageParser.OrganizerQueryLanguageContext context);
	Result VisitSearchCondition([NotNull] CalendarQueryLanguageParser.SearchConditionContext context);
	Result VisitSearchConditionAnd([NotNull] CalendarQueryLanguageParser.SearchConditionAndContext context);
	Result VisitSearchConditionNot([NotNull] CalendarQueryLanguageParser.SearchConditionNotContext context);
	Result VisitExpr([NotNull] CalendarQueryLanguageParser.ExprContext context);
	Result VisitValueExpr([NotNull] CalendarQueryLanguageParser.ValueExprContext context);
	Result VisitField([NotNull] CalendarQueryLanguageParser.FieldContext context);
	Result VisitComparisonOperator([NotNull] CalendarQueryLanguageParser.ComparisonOperatorContext context);
	Result VisitValue([NotNull] CalendarQueryLanguageParser.ValueContext context);
}
