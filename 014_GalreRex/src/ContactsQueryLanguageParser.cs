#pragma warning disable 0162
#pragma warning disable 1591

using System;
using System.IO;
using System.Diagnostics;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
[System.CLSCompliant(false)]
public class ContactsQueryLanguageParser : Parser {
	public class OrganizerQueryLanguageContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public SearchConditionContext searchCondition() {
			return GetRuleContext<SearchConditionContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode Eof() { return GetToken(ContactsQueryLanguageParser.Eof, 0); }
		public OrganizerQueryLanguageContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_organizerQueryLanguage; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitOrganizerQueryLanguage(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class SearchConditionContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public SearchConditionAndContext[] searchConditionAnd() {
			return GetRuleContexts<SearchConditionAndContext>();
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public SearchConditionAndContext searchConditionAnd(int i) {
			return GetRuleContext<SearchConditionAndContext>(i);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode[] OR() { return GetTokens(ContactsQueryLanguageParser.OR); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode OR(int i) {
			return GetToken(ContactsQueryLanguageParser.OR, i);
		}
		public SearchConditionContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_searchCondition; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitSearchCondition(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class SearchConditionAndContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public SearchConditionNotContext[] searchConditionNot() {
			return GetRuleContexts<SearchConditionNotContext>();
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public SearchConditionNotContext searchConditionNot(int i) {
			return GetRuleContext<SearchConditionNotContext>(i);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode[] AND() { return GetTokens(ContactsQueryLanguageParser.AND); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode AND(int i) {
			return GetToken(ContactsQueryLanguageParser.AND, i);
		}
		public SearchConditionAndContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_searchConditionAnd; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitSearchConditionAnd(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class SearchConditionNotContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ExprContext expr() {
			return GetRuleContext<ExprContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode NOT() { return GetToken(ContactsQueryLanguageParser.NOT, 0); }
		public SearchConditionNotContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_searchConditionNot; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitSearchConditionNot(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class ExprContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public FieldContext field() {
			return GetRuleContext<FieldContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ValueExprContext valueExpr() {
			return GetRuleContext<ValueExprContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode COLON() { return GetToken(ContactsQueryLanguageParser.COLON, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ComparisonOperatorContext comparisonOperator() {
			return GetRuleContext<ComparisonOperatorContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode LEFT_BRACKET() { return GetToken(ContactsQueryLanguageParser.LEFT_BRACKET, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public SearchConditionContext searchCondition() {
			return GetRuleContext<SearchConditionContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode RIGHT_BRACKET() { return GetToken(ContactsQueryLanguageParser.RIGHT_BRACKET, 0); }
		public ExprContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_expr; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitExpr(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class ValueExprContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode LEFT_BRACKET() { return GetToken(ContactsQueryLanguageParser.LEFT_BRACKET, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ValueContext value() {
			return GetRuleContext<ValueContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode RIGHT_BRACKET() { return GetToken(ContactsQueryLanguageParser.RIGHT_BRACKET, 0); }
		public ValueExprContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_valueExpr; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitValueExpr(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class FieldContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode FIRSTNAME() { return GetToken(ContactsQueryLanguageParser.FIRSTNAME, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode LASTNAME() { return GetToken(ContactsQueryLanguageParser.LASTNAME, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode FULLNAME() { return GetToken(ContactsQueryLanguageParser.FULLNAME, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode EMAILLIST() { return GetToken(ContactsQueryLanguageParser.EMAILLIST, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode MAIL() { return GetToken(ContactsQueryLanguageParser.MAIL, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode COMPANY() { return GetToken(ContactsQueryLanguageParser.COMPANY, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode DEPARTMENT() { return GetToken(ContactsQueryLanguageParser.DEPARTMENT, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode HOMEADDRESS() { return GetToken(ContactsQueryLanguageParser.HOMEADDRESS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode HOMEPHONE() { return GetToken(ContactsQueryLanguageParser.HOMEPHONE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode IMADDRESS() { return GetToken(ContactsQueryLanguageParser.IMADDRESS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode JOBTITLE() { return GetToken(ContactsQueryLanguageParser.JOBTITLE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode CITY() { return GetToken(ContactsQueryLanguageParser.CITY, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode MAILINGADDRESS() { return GetToken(ContactsQueryLanguageParser.MAILINGADDRESS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode ADDRESS() { return GetToken(ContactsQueryLanguageParser.ADDRESS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode POSTALCODE() { return GetToken(ContactsQueryLanguageParser.POSTALCODE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode MOBILEPHONE() { return GetToken(ContactsQueryLanguageParser.MOBILEPHONE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode OTHERADDRESS() { return GetToken(ContactsQueryLanguageParser.OTHERADDRESS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PRIMARYPHONE() { return GetToken(ContactsQueryLanguageParser.PRIMARYPHONE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode STATEORPROVINCE() { return GetToken(ContactsQueryLanguageParser.STATEORPROVINCE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PERSONALTITLE() { return GetToken(ContactsQueryLanguageParser.PERSONALTITLE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode NICKNAME() { return GetToken(ContactsQueryLanguageParser.NICKNAME, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode WEBPAGE() { return GetToken(ContactsQueryLanguageParser.WEBPAGE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode BUSINESSPHONE() { return GetToken(ContactsQueryLanguageParser.BUSINESSPHONE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode BUSINESSADDRESS() { return GetToken(ContactsQueryLanguageParser.BUSINESSADDRESS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PHONE() { return GetToken(ContactsQueryLanguageParser.PHONE, 0); }
		public FieldContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_field; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitField(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class ComparisonOperatorContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode EQUAL() { return GetToken(ContactsQueryLanguageParser.EQUAL, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode NOTEQUAL() { return GetToken(ContactsQueryLanguageParser.NOTEQUAL, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode LESSTHAN() { return GetToken(ContactsQueryLanguageParser.LESSTHAN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode LESSTHANEQUAL() { return GetToken(ContactsQueryLanguageParser.LESSTHANEQUAL, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode GREATERTHAN() { return GetToken(ContactsQueryLanguageParser.GREATERTHAN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode GREATERTHANEQUAL() { return GetToken(ContactsQueryLanguageParser.GREATERTHANEQUAL, 0); }
		public ComparisonOperatorContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_comparisonOperator; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitComparisonOperator(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class ValueContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode BOOLEAN() { return GetToken(ContactsQueryLanguageParser.BOOLEAN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode INT() { return GetToken(ContactsQueryLanguageParser.INT, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode STRING() { return GetToken(ContactsQueryLanguageParser.STRING, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode TEXT() { return GetToken(ContactsQueryLanguageParser.TEXT, 0); }
		public ValueContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_value; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitValue(this);
			else return visitor.VisitChildren(this);
		}
	}

	public const int
		FIRSTNAME=1, LASTNAME=2, FULLNAME=3, EMAILLIST=4, MAIL=5, COMPANY=6, 
		DEPARTMENT=7, HOMEADDRESS=8, HOMEPHONE=9, IMADDRESS=10, JOBTITLE=11, CITY=12, 
		MAILINGADDRESS=13, ADDRESS=14, POSTALCODE=15, MOBILEPHONE=16, OTHERADDRESS=17, 
		PRIMARYPHONE=18, STATEORPROVINCE=19, PERSONALTITLE=20, NICKNAME=21, 
		WEBPAGE=22, BUSINESSPHONE=23, BUSINESSADDRESS=24, PHONE=25, AND=26, 
		OR=27, NOT=28, BOOLEAN=29, TEXT=30, STRING=31, INT=32, COLON=33, LEFT_BRACKET=34, 
		RIGHT_BRACKET=35, WS=36, EQUAL=37, NOTEQUAL=38, LESSTHAN=39, LESSTHANEQUAL=40, 
		GREATERTHAN=41, GREATERTHANEQUAL=42, TEXT_MODE_WS=43;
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
		null, null, null, null, null, null, null, null, null, "':'", "'('", 
		"')'", null, "'='", null, "'<'", null, "'>'"
	};
	private static readonly string[] _SymbolicNames = {
		null, "FIRSTNAME", "LASTNAME", "FULLNAME", "EMAILLIST", "MAIL", "COMPANY", 
		"DEPARTMENT", "HOMEADDRESS", "HOMEPHONE", "IMADDRESS", "JOBTITLE", "CITY", 
		"MAILINGADDRESS", "ADDRESS", "POSTALCODE", "MOBILEPHONE", "OTHERADDRESS", 
		"PRIMARYPHONE", "STATEORPROVINCE", "PERSONALTITLE", "NICKNAME", "WEBPAGE", 
		"BUSINESSPHONE", "BUSINESSADDRESS", "PHONE", "AND", "OR", "NOT", "BOOLEAN", 
		"TEXT", "STRING", "INT", "COLON", "LEFT_BRACKET", "RIGHT_BRACKET", "WS", 
		"EQUAL", "NOTEQUAL", "LESSTHAN", "LESSTHANEQUAL", "GREATERTHAN", "GREATERTHANEQUAL", 
		"TEXT_MODE_WS"
	};
	public static readonly IVocabulary DefaultVocabulary = new Vocabulary(_LiteralNames, _SymbolicNames);

	private static int[] _serializedATN = {
		4,1,43,78,2,0,7,0,2,1,7,1,2,2,7,2,2,3,7,3,2,4,7,4,2,5,7,5,2,6,7,6,2,7,
		7,7,2,8,7,8,1,0,1,0,1,0,1,1,1,1,1,1,5,1,25,8,1,10,1,12,1,28,9,1,1,2,1,
		2,3,2,32,8,2,1,2,5,2,35,8,2,10,2,12,2,38,9,2,1,3,3,3,41,8,3,1,3,1,3,1,
		4,1,4,1,4,3,4,48,8,4,1,4,3,4,51,8,4,1,4,3,4,54,8,4,1,4,1,4,1,4,1,4,1,
		4,1,4,1,4,3,4,63,8,4,1,5,1,5,1,5,1,5,1,5,3,5,70,8,5,1,6,1,6,1,7,1,7,1,
		8,1,8,1,8,0,0,9,0,2,4,6,8,10,12,14,16,0,3,1,0,1,25,1,0,37,42,1,0,29,32,
		78,0,18,1,0,0,0,2,21,1,0,0,0,4,29,1,0,0,0,6,40,1,0,0,0,8,62,1,0,0,0,10,
		69,1,0,0,0,12,71,1,0,0,0,14,73,1,0,0,0,16,75,1,0,0,0,18,19,3,2,1,0,19,
		20,5,0,0,1,20,1,1,0,0,0,21,26,3,4,2,0,22,23,5,27,0,0,23,25,3,4,2,0,24,
		22,1,0,0,0,25,28,1,0,0,0,26,24,1,0,0,0,26,27,1,0,0,0,27,3,1,0,0,0,28,
		26,1,0,0,0,29,36,3,6,3,0,30,32,5,26,0,0,31,30,1,0,0,0,31,32,1,0,0,0,32,
		33,1,0,0,0,33,35,3,6,3,0,34,31,1,0,0,0,35,38,1,0,0,0,36,34,1,0,0,0,36,
		37,1,0,0,0,37,5,1,0,0,0,38,36,1,0,0,0,39,41,5,28,0,0,40,39,1,0,0,0,40,
		41,1,0,0,0,41,42,1,0,0,0,42,43,3,8,4,0,43,7,1,0,0,0,44,53,3,12,6,0,45,
		47,5,33,0,0,46,48,3,14,7,0,47,46,1,0,0,0,47,48,1,0,0,0,48,54,1,0,0,0,
		49,51,5,33,0,0,50,49,1,0,0,0,50,51,1,0,0,0,51,52,1,0,0,0,52,54,3,14,7,
		0,53,45,1,0,0,0,53,50,1,0,0,0,54,55,1,0,0,0,55,56,3,10,5,0,56,63,1,0,
		0,0,57,58,5,34,0,0,58,59,3,2,1,0,59,60,5,35,0,0,60,63,1,0,0,0,61,63,3,
		10,5,0,62,44,1,0,0,0,62,57,1,0,0,0,62,61,1,0,0,0,63,9,1,0,0,0,64,65,5,
		34,0,0,65,66,3,16,8,0,66,67,5,35,0,0,67,70,1,0,0,0,68,70,3,16,8,0,69,
		64,1,0,0,0,69,68,1,0,0,0,70,11,1,0,0,0,71,72,7,0,0,0,72,13,1,0,0,0,73,
		74,7,1,0,0,74,15,1,0,0,0,75,76,7,2,0,0,76,17,1,0,0,0,9,26,31,36,40,47,
		50,53,62,69
	};

	public static readonly ATN _ATN =
		new ATNDeserializer().Deserialize(_serializedATN);


	static ContactsQueryLanguageParser() {
		decisionToDFA = new DFA[_ATN.NumberOfDecisions];
		for (int i = 0; i < _ATN.NumberOfDecisions; i++) {
			decisionToDFA[i] = new DFA(_ATN.GetDecisionState(i), i);
		}
	}

		public ContactsQueryLanguageParser(ITokenStream input) : this(input, Console.Out, Console.Error) { }

		public ContactsQueryLanguageParser(ITokenStream input, TextWriter output, TextWriter errorOutput)
		: base(input, output, errorOutput)
	{
		Interpreter = new ParserATNSimulator(this, _ATN, decisionToDFA, sharedContextCache);
	}

	[NotNull]
	public override IVocabulary Vocabulary
	{
		get
		{
			return DefaultVocabulary;
		}
	}

	public override string GrammarFileName { get { return "ContactsQueryLanguageParser.g4"; } }

	public override string[] RuleNames { get { return ruleNames; } }

	public override int[] SerializedAtn { get { return _serializedATN; } }

	protected static DFA[] decisionToDFA;
	protected static PredictionContextCache sharedContextCache = new PredictionContextCache();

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
			while ((((_la) & ~0x3f) == 0 && ((1L << _la) & 25635586046L) != 0)) {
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
					if ((((_la) & ~0x3f) == 0 && ((1L << _la) & 8658654068736L) != 0)) {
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
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & 67108862L) != 0)) ) {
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
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & 8658654068736L) != 0)) ) {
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
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & 8053063680L) != 0)) ) {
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
}
