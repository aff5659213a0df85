using System;
using System.IO;
using System.Diagnostics;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using DFA = Antlr4.Runtime.Dfa.DFA;
using IToken = Antlr4.Runtime.IToken;

using Antlr4.Runtime.Tree;
using DefaultErrorStrategy = Antlr4.Runtime.DefaultErrorStrategy;
using ErrorNodeImpl = Antlr4.Runtime.Tree.ErrorNodeImpl;
using Console = System.Console;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
[System.CLSCompliant(false)]
public partial class CalendarQueryLanguageParser : Parser {
	protected static DFA[] decisionToDFA;
	protected static PredictionContextCache sharedContextCache = new PredictionContextCache();
	public const int
		ENUM=1, DATE=2, DATE_MONTH_YEAR=3, DATE_YEAR=4, DATE_DAY=5, SUBJECT=6, 
		CONTENT=7, CONTENTS=8, BODY=9, ORGANIZER=10, FROM=11, MEETINGLOCATION=12, 
		LOCATION=13, ATTENDEES=14, TO=15, ATTACHMENT=16, START=17, END=18, DATEMODIFIED=19, 
		MODIFIED=20, IMPORTANCE=21, SHOWTIMEAS=22, SHOWAS=23, MEETINGSTATUS=24, 
		STATUS=25, ISRECURRING=26, RECURRING=27, HASATTACHMENT=28, HASATTACHMENTS=29, 
		AND=30, OR=31, NOT=32, BOOLEAN=33, TEXT=34, STRING=35, INT=36, COLON=37, 
		LEFT_BRACKET=38, RIGHT_BRACKET=39, WS=40, EQUAL=41, NOTEQUAL=42, LESSTHAN=43, 
		LESSTHANEQUAL=44, GREATERTHAN=45, GREATERTHANEQUAL=46, TEXT_MODE_WS=47, 
		DATE_MODE_WS=48, DATE_MODE_MONTH_ENUM=49, DATE_MODE_DAY_ENUM=50, DATE_MODE_TEXT=51, 
		IMPORTANCE_MODE_WS=52, SHOWTIMEAS_MODE_WS=53, STATUS_MODE_WS=54, ISRECURRING_MODE_WS=55, 
		HASATTACHMENT_MODE_WS=56;
	public const int
		RULE_organizerQueryLanguage = 0, RULE_searchCondition = 1, RULE_searchConditionAnd = 2, 
		RULE_searchConditionNot = 3, RULE_expr = 4, RULE_valueExpr = 5, RULE_field = 6, 
		RULE_comparisonOperator = 7, RULE_value = 8;
	public static readonly string[] ruleNames = {
		"organizerQueryLanguage", "searchCondition", "searchConditionAnd", "searchConditionNot", 
		"expr", "valueExpr", "field", "comparisonOperator", "value"
	};

	private static readonly string[] _LiteralNames = {
		null, null, null, null, null, null, null, null, null, null, null, null, 
		null, null, null, null, null, null, null, null, null, null, null, null, 
		null, null, null, null, null, null, null, null, null, null, null, null, 
		null, "':'", "'('", "')'", null, "'='", null, "'<'", null, "'>'"
	};
	private static readonly string[] _SymbolicNames = {
		null, "ENUM", "DATE", "DATE_MONTH_YEAR", "DATE_YEAR", "DATE_DAY", "SUBJECT", 
		"CONTENT", "CONTENTS", "BODY", "ORGANIZER", "FROM", "MEETINGLOCATION", 
		"LOCATION", "ATTENDEES", "TO", "ATTACHMENT", "START", "END", "DATEMODIFIED", 
		"MODIFIED", "IMPORTANCE", "SHOWTIMEAS", "SHOWAS", "MEETINGSTATUS", "STATUS", 
		"ISRECURRING", "RECURRING", "HASATTACHMENT", "HASATTACHMENTS", "AND", 
		"OR", "NOT", "BOOLEAN", "TEXT", "STRING", "INT", "COLON", "LEFT_BRACKET", 
		"RIGHT_BRACKET", "WS", "EQUAL", "NOTEQUAL", "LESSTHAN", "LESSTHANEQUAL", 
		"GREATERTHAN", "GREATERTHANEQUAL", "TEXT_MODE_WS", "DATE_MODE_WS", "DATE_MODE_MONTH_ENUM", 
		"DATE_MODE_DAY_ENUM", "DATE_MODE_TEXT", "IMPORTANCE_MODE_WS", "SHOWTIMEAS_MODE_WS", 
		"STATUS_MODE_WS", "ISRECURRING_MODE_WS", "HASATTACHMENT_MODE_WS"
	};
	public static readonly IVocabulary DefaultVocabulary = new Vocabulary(_LiteralNames, _SymbolicNames);

	[NotNull]
	public override IVocabulary Vocabulary
	{
		get
		{
			return DefaultVocabulary;
		}
	}

	public override string GrammarFileName { get { return "CalendarQueryLanguageParser.g4"; } }

	public override string[] RuleNames { get { return ruleNames; } }

	public override int[] SerializedAtn { get { return _serializedATN; } }

	private static int[] _serializedATN = {
		4,1,56,78,2,0,7,0,2,1,7,1,2,2,7,2,2,3,7,3,2,4,7,4,2,5,7,5,2,6,7,6,2,7,
		7,7,2,8,7,8,1,0,1,0,1,0,1,1,1,1,1,1,5,1,25,8,1,10,1,12,1,28,9,1,1,2,1,
		2,3,2,32,8,2,1,2,5,2,35,8,2,10,2,12,2,38,9,2,1,3,3,3,41,8,3,1,3,1,3,1,
		4,1,4,1,4,3,4,48,8,4,1,4,3,4,51,8,4,1,4,3,4,54,8,4,1,4,1,4,1,4,1,4,1,4,
		1,4,1,4,3,4,63,8,4,1,5,1,5,1,5,1,5,1,5,3,5,70,8,5,1,6,1,6,1,7,1,7,1,8,
		1,8,1,8,0,0,9,0,2,4,6,8,10,12,14,16,0,3,1,0,6,29,1,0,41,46,2,0,1,5,33,
		36,78,0,18,1,0,0,0,2,21,1,0,0,0,4,29,1,0,0,0,6,40,1,0,0,0,8,62,1,0,0,
		0,10,69,1,0,0,0,12,71,1,0,0,0,14,73,1,0,0,0,16,75,1,0,0,0,18,19,3,2,1,
		0,19,20,5,0,0,1,20,1,1,0,0,0,21,26,3,4,2,0,22,23,5,31,0,0,23,25,3,4,2,
		0,24,22,1,0,0,0,25,28,1,0,0,0,26,24,1,0,0,0,26,27,1,0,0,0,27,3,1,0,0,
		0,28,26,1,0,0,0,29,36,3,6,3,0,30,32,5,30,0,0,31,30,1,0,0,0,31,32,1,0,
		0,0,32,33,1,0,0,0,33,35,3,6,3,0,34,31,1,0,0,0,35,38,1,0,0,0,36,34,1,0,
		0,0,36,37,1,0,0,0,37,5,1,0,0,0,38,36,1,0,0,0,39,41,5,32,0,0,40,39,1,0,
		0,0,40,41,1,0,0,0,41,42,1,0,0,0,42,43,3,8,4,0,43,7,1,0,0,0,44,53,3,12,
		6,0,45,47,5,37,0,0,46,48,3,14,7,0,47,46,1,0,0,0,47,48,1,0,0,0,48,54,1,
		0,0,0,49,51,5,37,0,0,50,49,1,0,0,0,50,51,1,0,0,0,51,52,1,0,0,0,52,54,
		3,14,7,0,53,45,1,0,0,0,53,50,1,0,0,0,54,55,1,0,0,0,55,56,3,10,5,0,56,
		63,1,0,0,0,57,58,5,38,0,0,58,59,3,2,1,0,59,60,5,39,0,0,60,63,1,0,0,0,
		61,63,3,10,5,0,62,44,1,0,0,0,62,57,1,0,0,0,62,61,1,0,0,0,63,9,1,0,0,0,
		64,65,5,38,0,0,65,66,3,16,8,0,66,67,5,39,0,0,67,70,1,0,0,0,68,70,3,16,
		8,0,69,64,1,0,0,0,69,68,1,0,0,0,70,11,1,0,0,0,71,72,7,0,0,0,72,13,1,0,
		0,0,73,74,7,1,0,0,74,15,1,0,0,0,75,76,7,2,0,0,76,17,1,0,0,0,9,26,31,36,
		40,47,50,53,62,69
	};

	public static readonly ATN _ATN = new ATNDeserializer().Deserialize(_serializedATN);


	static CalendarQueryLanguageParser() {
		decisionToDFA = new DFA[_ATN.NumberOfDecisions];
		for (int i = 0; i < _ATN.NumberOfDecisions; i++) {
			decisionToDFA[i] = new DFA(_ATN.GetDecisionState(i), i);
		}
	}

	public CalendarQueryLanguageParser(ITokenStream input) : this(input, Console.Out, Console.Error) { }

	public CalendarQueryLanguageParser(ITokenStream input, TextWriter output, TextWriter errorOutput)
		: base(input, output, errorOutput)
	{
		Interpreter = new ParserATNSimulator(this, _ATN, decisionToDFA, sharedContextCache);
	}

	[RuleVersion(0)]
	public OrganizerQueryLanguageContext organizerQueryLanguage() {
		OrganizerQueryLanguageContext _localctx = new OrganizerQueryLanguageContext(Context, State);
		EnterRule(_localctx, 0, RULE_organizerQueryLanguage);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 18;
			searchCondition();
			State = 19;
			Match(Eof);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public SearchConditionContext searchCondition() {
		SearchConditionContext _localctx = new SearchConditionContext(Context, State);
		EnterRule(_localctx, 2, RULE_searchCondition);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 21;
			searchConditionAnd();
			State = 26;
			ErrorHandler.Sync(this);
			_la = TokenStream.LA(1);
			while (_la==OR) {
				{
				{
				State = 22;
				Match(OR);
				State = 23;
				searchConditionAnd();
				}
				}
				State = 28;
				ErrorHandler.Sync(this);
				_la = TokenStream.LA(1);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public SearchConditionAndContext searchConditionAnd() {
		SearchConditionAndContext _localctx = new SearchConditionAndContext(Context, State);
		EnterRule(_localctx, 4, RULE_searchConditionAnd);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 29;
			searchConditionNot();
			State = 36;
			ErrorHandler.Sync(this);
			_la = TokenStream.LA(1);
			while ((((_la) & ~0x3f) == 0 && ((1L << _la) & 410169376766L) != 0)) {
				{
				{
				State = 31;
				ErrorHandler.Sync(this);
				_la = TokenStream.LA(1);
				if (_la==AND) {
					{
					State = 30;
					Match(AND);
					}
				}

				State = 33;
				searchConditionNot();
				}
				}
				State = 38;
				ErrorHandler.Sync(this);
				_la = TokenStream.LA(1);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public SearchConditionNotContext searchConditionNot() {
		SearchConditionNotContext _localctx = new SearchConditionNotContext(Context, State);
		EnterRule(_localctx, 6, RULE_searchConditionNot);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 40;
			ErrorHandler.Sync(this);
			_la = TokenStream.LA(1);
			if (_la==NOT) {
				{
				State = 39;
				Match(NOT);
				}
			}

			State = 42;
			expr();
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public ExprContext expr() {
		ExprContext _localctx = new ExprContext(Context, State);
		EnterRule(_localctx, 8, RULE_expr);
		int _la;
		try {
			State = 62;
			ErrorHandler.Sync(this);
			switch ( Interpreter.AdaptivePredict(TokenStream,7,Context) ) {
			case 1:
				EnterOuterAlt(_localctx, 1);
				{
				State = 44;
				field();
				State = 53;
				ErrorHandler.Sync(this);
				switch ( Interpreter.AdaptivePredict(TokenStream,6,Context) ) {
				case 1:
					{
					State = 45;
					Match(COLON);
					State = 47;
					ErrorHandler.Sync(this);
					_la = TokenStream.LA(1);
					if ((((_la) & ~0x3f) == 0 && ((1L << _la) & 138538465099776L) != 0)) {
						{
						State = 46;
						comparisonOperator();
						}
					}

					}
					break;
				case 2:
					{
					State = 50;
					ErrorHandler.Sync(this);
					_la = TokenStream.LA(1);
					if (_la==COLON) {
						{
						State = 49;
						Match(COLON);
						}
					}

					State = 52;
					comparisonOperator();
					}
					break;
				}
				State = 55;
				valueExpr();
				}
				break;
			case 2:
				EnterOuterAlt(_localctx, 2);
				{
				State = 57;
				Match(LEFT_BRACKET);
				State = 58;
				searchCondition();
				State = 59;
				Match(RIGHT_BRACKET);
				}
				break;
			case 3:
				EnterOuterAlt(_localctx, 3);
				{
				State = 61;
				valueExpr();
				}
				break;
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public ValueExprContext valueExpr() {
		ValueExprContext _localctx = new ValueExprContext(Context, State);
		EnterRule(_localctx, 10, RULE_valueExpr);
		try {
			State = 69;
			ErrorHandler.Sync(this);
			switch (TokenStream.LA(1)) {
			case LEFT_BRACKET:
				EnterOuterAlt(_localctx, 1);
				{
				State = 64;
				Match(LEFT_BRACKET);
				State = 65;
				value();
				State = 66;
				Match(RIGHT_BRACKET);
				}
				break;
			case ENUM:
			case DATE:
			case DATE_MONTH_YEAR:
			case DATE_YEAR:
			case DATE_DAY:
			case BOOLEAN:
			case TEXT:
			case STRING:
			case INT:
				EnterOuterAlt(_localctx, 2);
				{
				State = 68;
				value();
				}
				break;
			default:
				throw new NoViableAltException(this);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public FieldContext field() {
		FieldContext _localctx = new FieldContext(Context, State);
		EnterRule(_localctx, 12, RULE_field);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 71;
			_la = TokenStream.LA(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & 1073741760L) != 0)) ) {
			ErrorHandler.RecoverInline(this);
			}
			else {
				ErrorHandler.ReportMatch(this);
			    Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public ComparisonOperatorContext comparisonOperator() {
		ComparisonOperatorContext _localctx = new ComparisonOperatorContext(Context, State);
		EnterRule(_localctx, 14, RULE_comparisonOperator);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 73;
			_la = TokenStream.LA(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & 138538465099776L) != 0)) ) {
			ErrorHandler.RecoverInline(this);
			}
			else {
				ErrorHandler.ReportMatch(this);
			    Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public ValueContext value() {
		ValueContext _localctx = new ValueContext(Context, State);
		EnterRule(_localctx, 16, RULE_value);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 75;
			_la = TokenStream.LA(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & 128849018942L) != 0)) ) {
			ErrorHandler.RecoverInline(this);
			}
			else {
				ErrorHandler.ReportMatch(this);
			    Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public partial class OrganizerQueryLanguageContext : ParserRuleContext {
		[DebuggerNonUserCode]
		public SearchConditionContext searchCondition() {
			return GetRuleContext<SearchConditionContext>(0);
		}
		[DebuggerNonUserCode]
		public ITerminalNode Eof() { return GetToken(CalendarQueryLanguageParser.Eof, 0); }
		public OrganizerQueryLanguageContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_organizerQueryLanguage; } }
		[DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			if (visitor is ICalendarQueryLanguageParserVisitor<TResult> typedVisitor) return typedVisitor.VisitOrganizerQueryLanguage(this);
			else return visitor.VisitChildren(this);
		}
	}

	public partial class SearchConditionContext : ParserRuleContext {
		[DebuggerNonUserCode]
		public SearchConditionAndContext[] searchConditionAnd() {
			return GetRuleContexts<SearchConditionAndContext>();
		}
		[DebuggerNonUserCode]
		public SearchConditionAndContext searchConditionAnd(int i) {
			return GetRuleContext<SearchConditionAndContext>(i);
		}
		[DebuggerNonUserCode]
		public ITerminalNode[] OR() { return GetTokens(CalendarQueryLanguageParser.OR); }
		[DebuggerNonUserCode]
		public ITerminalNode OR(int i) {
			return GetToken(CalendarQueryLanguageParser.OR, i);
		}
		public SearchConditionContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_searchCondition; } }
		[DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			if (visitor is ICalendarQueryLanguageParserVisitor<TResult> typedVisitor) return typedVisitor.VisitSearchCondition(this);
			else return visitor.VisitChildren(this);
		}
	}

	public partial class SearchConditionAndContext : ParserRuleContext {
		[DebuggerNonUserCode]
		public SearchConditionNotContext[] searchConditionNot() {
			return GetRuleContexts<SearchConditionNotContext>();
		}
		[DebuggerNonUserCode]
		public SearchConditionNotContext searchConditionNot(int i) {
			return GetRuleContext<SearchConditionNotContext>(i);
		}
		[DebuggerNonUserCode]
		public ITerminalNode[] AND() { return GetTokens(CalendarQueryLanguageParser.AND); }
		[DebuggerNonUserCode]
		public ITerminalNode AND(int i) {
			return GetToken(CalendarQueryLanguageParser.AND, i);
		}
		public SearchConditionAndContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_searchConditionAnd; } }
		[DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			if (visitor is ICalendarQueryLanguageParserVisitor<TResult> typedVisitor) return typedVisitor.VisitSearchConditionAnd(this);
			else return visitor.VisitChildren(this);
		}
	}

	public partial class SearchConditionNotContext : ParserRuleContext {
		[DebuggerNonUserCode]
		public ExprContext expr() {
			return GetRuleContext<ExprContext>(0);
		}
		[DebuggerNonUserCode]
		public ITerminalNode NOT() { return GetToken(CalendarQueryLanguageParser.NOT, 0); }
		public SearchConditionNotContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_searchConditionNot; } }
		[DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			if (visitor is ICalendarQueryLanguageParserVisitor<TResult> typedVisitor) return typedVisitor.VisitSearchConditionNot(this);
			else return visitor.VisitChildren(this);
		}
	}

	public partial class ExprContext : ParserRuleContext {
		[DebuggerNonUserCode]
		public FieldContext field() {
			return GetRuleContext<FieldContext>(0);
		}
		[DebuggerNonUserCode]
		public ValueExprContext valueExpr() {
			return GetRuleContext<ValueExprContext>(0);
		}
		[DebuggerNonUserCode]
		public ITerminalNode COLON() { return GetToken(CalendarQueryLanguageParser.COLON, 0); }
		[DebuggerNonUserCode]
		public ComparisonOperatorContext comparisonOperator() {
			return GetRuleContext<ComparisonOperatorContext>(0);
		}
		[DebuggerNonUserCode]
		public ITerminalNode LEFT_BRACKET() { return GetToken(CalendarQueryLanguageParser.LEFT_BRACKET, 0); }
		[DebuggerNonUserCode]
		public SearchConditionContext searchCondition() {
			return GetRuleContext<SearchConditionContext>(0);
		}
		[DebuggerNonUserCode]
		public ITerminalNode RIGHT_BRACKET() { return GetToken(CalendarQueryLanguageParser.RIGHT_BRACKET, 0); }
		public ExprContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_expr; } }
		[DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			if (visitor is ICalendarQueryLanguageParserVisitor<TResult> typedVisitor) return typedVisitor.VisitExpr(this);
			else return visitor.VisitChildren(this);
		}
	}

	public partial class ValueExprContext : ParserRuleContext {
		[DebuggerNonUserCode]
		public ITerminalNode LEFT_BRACKET() { return GetToken(CalendarQueryLanguageParser.LEFT_BRACKET, 0); }
		[DebuggerNonUserCode]
		public ValueContext value() {
			return GetRuleContext<ValueContext>(0);
		}
		[DebuggerNonUserCode]
		public ITerminalNode RIGHT_BRACKET() { return GetToken(CalendarQueryLanguageParser.RIGHT_BRACKET, 0); }
		public ValueExprContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_valueExpr; } }
		[DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			if (visitor is ICalendarQueryLanguageParserVisitor<TResult> typedVisitor) return typedVisitor.VisitValueExpr(this);
			else return visitor.VisitChildren(this);
		}
	}

	public partial class FieldContext : ParserRuleContext {
		[DebuggerNonUserCode]
		public ITerminalNode SUBJECT() { return GetToken(CalendarQueryLanguageParser.SUBJECT, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode CONTENT() { return GetToken(CalendarQueryLanguageParser.CONTENT, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode CONTENTS() { return GetToken(CalendarQueryLanguageParser.CONTENTS, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode BODY() { return GetToken(CalendarQueryLanguageParser.BODY, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode ORGANIZER() { return GetToken(CalendarQueryLanguageParser.ORGANIZER, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode FROM() { return GetToken(CalendarQueryLanguageParser.FROM, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode MEETINGLOCATION() { return GetToken(CalendarQueryLanguageParser.MEETINGLOCATION, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode LOCATION() { return GetToken(CalendarQueryLanguageParser.LOCATION, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode ATTENDEES() { return GetToken(CalendarQueryLanguageParser.ATTENDEES, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode TO() { return GetToken(CalendarQueryLanguageParser.TO, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode ATTACHMENT() { return GetToken(CalendarQueryLanguageParser.ATTACHMENT, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode START() { return GetToken(CalendarQueryLanguageParser.START, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode END() { return GetToken(CalendarQueryLanguageParser.END, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode DATEMODIFIED() { return GetToken(CalendarQueryLanguageParser.DATEMODIFIED, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode MODIFIED() { return GetToken(CalendarQueryLanguageParser.MODIFIED, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode IMPORTANCE() { return GetToken(CalendarQueryLanguageParser.IMPORTANCE, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode SHOWTIMEAS() { return GetToken(CalendarQueryLanguageParser.SHOWTIMEAS, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode SHOWAS() { return GetToken(CalendarQueryLanguageParser.SHOWAS, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode MEETINGSTATUS() { return GetToken(CalendarQueryLanguageParser.MEETINGSTATUS, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode STATUS() { return GetToken(CalendarQueryLanguageParser.STATUS, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode ISRECURRING() { return GetToken(CalendarQueryLanguageParser.ISRECURRING, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode RECURRING() { return GetToken(CalendarQueryLanguageParser.RECURRING, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode HASATTACHMENT() { return GetToken(CalendarQueryLanguageParser.HASATTACHMENT, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode HASATTACHMENTS() { return GetToken(CalendarQueryLanguageParser.HASATTACHMENTS, 0); }
		public FieldContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_field; } }
		[DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			if (visitor is ICalendarQueryLanguageParserVisitor<TResult> typedVisitor) return typedVisitor.VisitField(this);
			else return visitor.VisitChildren(this);
		}
	}

	public partial class ComparisonOperatorContext : ParserRuleContext {
		[DebuggerNonUserCode]
		public ITerminalNode EQUAL() { return GetToken(CalendarQueryLanguageParser.EQUAL, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode NOTEQUAL() { return GetToken(CalendarQueryLanguageParser.NOTEQUAL, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode LESSTHAN() { return GetToken(CalendarQueryLanguageParser.LESSTHAN, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode LESSTHANEQUAL() { return GetToken(CalendarQueryLanguageParser.LESSTHANEQUAL, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode GREATERTHAN() { return GetToken(CalendarQueryLanguageParser.GREATERTHAN, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode GREATERTHANEQUAL() { return GetToken(CalendarQueryLanguageParser.GREATERTHANEQUAL, 0); }
		public ComparisonOperatorContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_comparisonOperator; } }
		[DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			if (visitor is ICalendarQueryLanguageParserVisitor<TResult> typedVisitor) return typedVisitor.VisitComparisonOperator(this);
			else return visitor.VisitChildren(this);
		}
	}

	public partial class ValueContext : ParserRuleContext {
		[DebuggerNonUserCode]
		public ITerminalNode BOOLEAN() { return GetToken(CalendarQueryLanguageParser.BOOLEAN, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode ENUM() { return GetToken(CalendarQueryLanguageParser.ENUM, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode INT() { return GetToken(CalendarQueryLanguageParser.INT, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode DATE() { return GetToken(CalendarQueryLanguageParser.DATE, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode DATE_MONTH_YEAR() { return GetToken(CalendarQueryLanguageParser.DATE_MONTH_YEAR, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode DATE_YEAR() { return GetToken(CalendarQueryLanguageParser.DATE_YEAR, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode DATE_DAY() { return GetToken(CalendarQueryLanguageParser.DATE_DAY, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode STRING() { return GetToken(CalendarQueryLanguageParser.STRING, 0); }
		[DebuggerNonUserCode]
		public ITerminalNode TEXT() { return GetToken(CalendarQueryLanguageParser.TEXT, 0); }
		public ValueContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_value; } }
		[DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			if (visitor is ICalendarQueryLanguageParserVisitor<TResult> typedVisitor) return typedVisitor.VisitValue(this);
			else return visitor.VisitChildren(this);
		}
	}
}
