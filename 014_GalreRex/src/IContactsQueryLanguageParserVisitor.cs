using System;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
[System.CLSCompliant(false)]
public interface IContactsQueryLanguageParserVisitor<Result> : IParseTreeVisitor<Result> {
	Result VisitOrganizerQueryLanguage([NotNull] ContactsQueryLanguageParser.OrganizerQueryLanguageContext context);
	Result VisitSearchCondition([NotNull] ContactsQueryLanguageParser.SearchConditionContext context);
	Result VisitSearchConditionAnd([NotNull] ContactsQueryLanguageParser.SearchConditionAndContext context);
	Result VisitSearchConditionNot([NotNull] ContactsQueryLanguageParser.SearchConditionNotContext context);
	Result VisitExpr([NotNull] ContactsQueryLanguageParser.ExprContext context);
	Result VisitValueExpr([NotNull] ContactsQueryLanguageParser.ValueExprContext context);
	Result VisitField([NotNull] ContactsQueryLanguageParser.FieldContext context);
	Result VisitComparisonOperator([NotNull] ContactsQueryLanguageParser.ComparisonOperatorContext context);
	Result VisitValue([NotNull] ContactsQueryLanguageParser.ValueContext context);
}
