namespace GalreRex.Mail.QueryLanguage.Contacts {

using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
[System.CLSCompliant(false)]
public class ContactsQueryLanguageParser : Parser {
	public const int
		FIRSTNAME=1, LASTNAME=2, FULLNAME=3, EMAILLIST=4, MAIL=5, COMPANY=6, DEPARTMENT=7, 
		HOMEADDRESS=8, HOMEPHONE=9, IMADDRESS=10, JOBTITLE=11, CITY=12, MAILINGADDRESS=13, 
		ADDRESS=14, POSTALCODE=15, MOBILEPHONE=16, OTHERADDRESS=17, PRIMARYPHONE=18, 
		STATEORPROVINCE=19, PERSONALTITLE=20, NICKNAME=21, WEBPAGE=22, BUSINESSPHONE=23, 
		BUSINESSADDRESS=24, PHONE=25, AND=26, OR=27, NOT=28, BOOLEAN=29, TEXT=30, STRING=31, 
		INT=32, COLON=33, LEFT_BRACKET=34, RIGHT_BRACKET=35, WS=36, EQUAL=37, NOTEQUAL=38, 
		LESSTHAN=39, LESSTHANEQUAL=40, GREATERTHAN=41, GREATERTHANEQUAL=42, TEXT_MODE_WS=43;
	public const int
		RULE_organizerQueryLanguage = 0, RULE_searchCondition = 1, RULE_searchConditionAnd = 2, 
		RULE_searchConditionNot = 3, RULE_expr = 4, RULE_valueExpr = 5, RULE_field = 6, 
		RULE_comparisonOperator = 7, RULE_value = 8;

	private static string[] GenerateTokenNames(IVocabulary vocabulary, int length) {
		string[] tokenNames = new string[length];
		for (int i = 0; i < tokenNames.Length; i++) {
			tokenNames[i] = vocabulary.GetLiteralName(i);
			if (tokenNames[i] == null) {
				tokenNames[i] = vocabulary.GetSymbolicName(i);
			}

			if (tokenNames[i] == null) {
				tokenNames[i] = "<INVALID>";
			}
		}

		return tokenNames;
	}

	[System.Obsolete("Use IRecognizer.Vocabulary instead.")]
	public override string[] TokenNames
	{
		get
		{
			return tokenNames;
		}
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

	public override string SerializedAtn { get { return _serializedATN; } }

	public ContactsQueryLanguageParser(ITokenStream input)
		: base(input)
	{
		_interp = new ParserATNSimulator(this,_ATN);
	}

	[RuleVersion(0)]
	public OrganizerQueryLanguageContext organizerQueryLanguage() {
		OrganizerQueryLanguageContext _localctx = new OrganizerQueryLanguageContext(_ctx, State);
		EnterRule(_localctx, 0, RULE_organizerQueryLanguage);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 18; searchCondition();
			State = 19; Match(Eof);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public SearchConditionContext searchCondition() {
		SearchConditionContext _localctx = new SearchConditionContext(_ctx, State);
		EnterRule(_localctx, 2, RULE_searchCondition);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 21; searchConditionAnd();
			State = 26;
			_errHandler.Sync(this);
			_la = _input.La(1);
			while (_la==OR) {
				{
				{
				State = 22; Match(OR);
				State = 23; searchConditionAnd();
				}
				}
				State = 28;
				_errHandler.Sync(this);
				_la = _input.La(1);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public SearchConditionAndContext searchConditionAnd() {
		SearchConditionAndContext _localctx = new SearchConditionAndContext(_ctx, State);
		EnterRule(_localctx, 4, RULE_searchConditionAnd);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 29; searchConditionNot();
			State = 36;
			_errHandler.Sync(this);
			_la = _input.La(1);
			while ((((_la) & ~0x3f) == 0 && ((1L << _la) & 25635586046L) != 0)) {
				{
				{
				State = 31;
				_errHandler.Sync(this);
				_la = _input.La(1);
				if (_la==AND) {
					{
					State = 30; Match(AND);
					}
				}

				State = 33; searchConditionNot();
				}
				}
				State = 38;
				_errHandler.Sync(this);
				_la = _input.La(1);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public SearchConditionNotContext searchConditionNot() {
		SearchConditionNotContext _localctx = new SearchConditionNotContext(_ctx, State);
		EnterRule(_localctx, 6, RULE_searchConditionNot);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 40;
			_errHandler.Sync(this);
			if (_input.La(1) == NOT) {
				{
				State = 39; Match(NOT);
				}
			}

			State = 42; expr();
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public ExprContext expr() {
		ExprContext _localctx = new ExprContext(_ctx, State);
		EnterRule(_localctx, 8, RULE_expr);
		int _la;
		try {
			State = 62;
			_errHandler.Sync(this);
			switch ( Interpreter.AdaptivePredict(_input,7,_ctx) ) {
			case 1:
				EnterOuterAlt(_localctx, 1);
				{
				State = 44; field();
				State = 53;
				_errHandler.Sync(this);
				switch ( Interpreter.AdaptivePredict(_input,6,_ctx) ) {
				case 1:
					{
					State = 45; Match(COLON);
					State = 47;
					_errHandler.Sync(this);
					_la = _input.La(1);
					if ((((_la) & ~0x3f) == 0 && ((1L << _la) & 8658654068736L) != 0)) {
						{
						State = 46; comparisonOperator();
						}
					}

					}
					break;

				case 2:
					{
					State = 50;
					_errHandler.Sync(this);
					_la = _input.La(1);
					if (_la==COLON) {
						{
						State = 49; Match(COLON);
						}
					}

					State = 52; comparisonOperator();
					}
					break;
				}
				State = 55; valueExpr();
				}
				break;

			case 2:
				EnterOuterAlt(_localctx, 2);
				{
				State = 57; Match(LEFT_BRACKET);
				State = 58; searchCondition();
				State = 59; Match(RIGHT_BRACKET);
				}
				break;

			case 3:
				EnterOuterAlt(_localctx, 3);
				{
				State = 61; valueExpr();
				}
				break;
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public ValueExprContext valueExpr() {
		ValueExprContext _localctx = new ValueExprContext(_ctx, State);
		EnterRule(_localctx, 10, RULE_valueExpr);
		try {
			State = 69;
			_errHandler.Sync(this);
			switch (_input.La(1)) {
			case LEFT_BRACKET:
				EnterOuterAlt(_localctx, 1);
				{
				State = 64; Match(LEFT_BRACKET);
				State = 65; value();
				State = 66; Match(RIGHT_BRACKET);
				}
				break;
			case BOOLEAN:
			case TEXT:
			case STRING:
			case INT:
				EnterOuterAlt(_localctx, 2);
				{
				State = 68; value();
				}
				break;
			default:
				throw new NoViableAltException(this);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public FieldContext field() {
		FieldContext _localctx = new FieldContext(_ctx, State);
		EnterRule(_localctx, 12, RULE_field);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 71;
			_la = _input.La(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & 67108862L) != 0)) ) {
			_errHandler.RecoverInline(this);
			} else {
				if (_input.La(1) == Eof) {
					matchedEOF = true;
				}

				_errHandler.ReportMatch(this);
				Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public ComparisonOperatorContext comparisonOperator() {
		ComparisonOperatorContext _localctx = new ComparisonOperatorContext(_ctx, State);
		EnterRule(_localctx, 14, RULE_comparisonOperator);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 73;
			_la = _input.La(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & 8658654068736L) != 0)) ) {
			_errHandler.RecoverInline(this);
			} else {
				if (_input.La(1) == Eof) {
					matchedEOF = true;
				}

				_errHandler.ReportMatch(this);
				Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public ValueContext value() {
		ValueContext _localctx = new ValueContext(_ctx, State);
		EnterRule(_localctx, 16, RULE_value);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 75;
			_la = _input.La(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & 8053063680L) != 0)) ) {
			_errHandler.RecoverInline(this);
			} else {
				if (_input.La(1) == Eof) {
					matchedEOF = true;
				}

				_errHandler.ReportMatch(this);
				Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public static readonly string[] ruleNames = {
		"organizerQueryLanguage", "searchCondition", "searchConditionAnd", "searchConditionNot", 
		"expr", "valueExpr", "field", "comparisonOperator", "value"
	};

	private static readonly string[] _LiteralNames = {
		null, null, null, null, null, null, null, null, null, null, null, null, 
		null, null, null, null, null, null, null, null, null, null, null, null, 
		null, null, null, null, null, null, null, null, null, "':'", "'('", "')'", 
		null, "'='", null, "'<'", null, "'>'"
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

	[System.Obsolete("Use Vocabulary instead.")]
	public static readonly string[] tokenNames = GenerateTokenNames(DefaultVocabulary, _SymbolicNames.Length);

	public static readonly string _serializedATN = "";
	public static readonly ATN _ATN =
		new ATNDeserializer().Deserialize(_serializedATN.ToCharArray());

	public class OrganizerQueryLanguageContext : ParserRuleContext {
		public SearchConditionContext searchCondition() {
			return GetRuleContext<SearchConditionContext>(0);
		}
		public ITerminalNode Eof() { return GetToken(ContactsQueryLanguageParser.Eof, 0); }
		public OrganizerQueryLanguageContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_organizerQueryLanguage; } }
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitOrganizerQueryLanguage(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class SearchConditionContext : ParserRuleContext {
		public SearchConditionAndContext[] searchConditionAnd() {
			return GetRuleContexts<SearchConditionAndContext>();
		}
		public SearchConditionAndContext searchConditionAnd(int i) {
			return GetRuleContext<SearchConditionAndContext>(i);
		}
		public ITerminalNode[] OR() { return GetTokens(ContactsQueryLanguageParser.OR); }
		public ITerminalNode OR(int i) {
			return GetToken(ContactsQueryLanguageParser.OR, i);
		}
		public SearchConditionContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_searchCondition; } }
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitSearchCondition(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class SearchConditionAndContext : ParserRuleContext {
		public SearchConditionNotContext[] searchConditionNot() {
			return GetRuleContexts<SearchConditionNotContext>();
		}
		public SearchConditionNotContext searchConditionNot(int i) {
			return GetRuleContext<SearchConditionNotContext>(i);
		}
		public ITerminalNode[] AND() { return GetTokens(ContactsQueryLanguageParser.AND); }
		public ITerminalNode AND(int i) {
			return GetToken(ContactsQueryLanguageParser.AND, i);
		}
		public SearchConditionAndContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_searchConditionAnd; } }
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitSearchConditionAnd(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class SearchConditionNotContext : ParserRuleContext {
		public ExprContext expr() {
			return GetRuleContext<ExprContext>(0);
		}
		public ITerminalNode NOT() { return GetToken(ContactsQueryLanguageParser.NOT, 0); }
		public SearchConditionNotContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_searchConditionNot; } }
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitSearchConditionNot(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class ExprContext : ParserRuleContext {
		public FieldContext field() {
			return GetRuleContext<FieldContext>(0);
		}
		public ValueExprContext valueExpr() {
			return GetRuleContext<ValueExprContext>(0);
		}
		public ITerminalNode COLON() { return GetToken(ContactsQueryLanguageParser.COLON, 0); }
		public ComparisonOperatorContext comparisonOperator() {
			return GetRuleContext<ComparisonOperatorContext>(0);
		}
		public ITerminalNode LEFT_BRACKET() { return GetToken(ContactsQueryLanguageParser.LEFT_BRACKET, 0); }
		public SearchConditionContext searchCondition() {
			return GetRuleContext<SearchConditionContext>(0);
		}
		public ITerminalNode RIGHT_BRACKET() { return GetToken(ContactsQueryLanguageParser.RIGHT_BRACKET, 0); }
		public ExprContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_expr; } }
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitExpr(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class ValueExprContext : ParserRuleContext {
		public ITerminalNode LEFT_BRACKET() { return GetToken(ContactsQueryLanguageParser.LEFT_BRACKET, 0); }
		public ValueContext value() {
			return GetRuleContext<ValueContext>(0);
		}
		public ITerminalNode RIGHT_BRACKET() { return GetToken(ContactsQueryLanguageParser.RIGHT_BRACKET, 0); }
		public ValueExprContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_valueExpr; } }
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitValueExpr(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class FieldContext : ParserRuleContext {
		public ITerminalNode FIRSTNAME() { return GetToken(ContactsQueryLanguageParser.FIRSTNAME, 0); }
		public ITerminalNode LASTNAME() { return GetToken(ContactsQueryLanguageParser.LASTNAME, 0); }
		public ITerminalNode FULLNAME() { return GetToken(ContactsQueryLanguageParser.FULLNAME, 0); }
		public ITerminalNode EMAILLIST() { return GetToken(ContactsQueryLanguageParser.EMAILLIST, 0); }
		public ITerminalNode MAIL() { return GetToken(ContactsQueryLanguageParser.MAIL, 0); }
		public ITerminalNode COMPANY() { return GetToken(ContactsQueryLanguageParser.COMPANY, 0); }
		public ITerminalNode DEPARTMENT() { return GetToken(ContactsQueryLanguageParser.DEPARTMENT, 0); }
		public ITerminalNode HOMEADDRESS() { return GetToken(ContactsQueryLanguageParser.HOMEADDRESS, 0); }
		public ITerminalNode HOMEPHONE() { return GetToken(ContactsQueryLanguageParser.HOMEPHONE, 0); }
		public ITerminalNode IMADDRESS() { return GetToken(ContactsQueryLanguageParser.IMADDRESS, 0); }
		public ITerminalNode JOBTITLE() { return GetToken(ContactsQueryLanguageParser.JOBTITLE, 0); }
		public ITerminalNode CITY() { return GetToken(ContactsQueryLanguageParser.CITY, 0); }
		public ITerminalNode MAILINGADDRESS() { return GetToken(ContactsQueryLanguageParser.MAILINGADDRESS, 0); }
		public ITerminalNode ADDRESS() { return GetToken(ContactsQueryLanguageParser.ADDRESS, 0); }
		public ITerminalNode POSTALCODE() { return GetToken(ContactsQueryLanguageParser.POSTALCODE, 0); }
		public ITerminalNode MOBILEPHONE() { return GetToken(ContactsQueryLanguageParser.MOBILEPHONE, 0); }
		public ITerminalNode OTHERADDRESS() { return GetToken(ContactsQueryLanguageParser.OTHERADDRESS, 0); }
		public ITerminalNode PRIMARYPHONE() { return GetToken(ContactsQueryLanguageParser.PRIMARYPHONE, 0); }
		public ITerminalNode STATEORPROVINCE() { return GetToken(ContactsQueryLanguageParser.STATEORPROVINCE, 0); }
		public ITerminalNode PERSONALTITLE() { return GetToken(ContactsQueryLanguageParser.PERSONALTITLE, 0); }
		public ITerminalNode NICKNAME() { return GetToken(ContactsQueryLanguageParser.NICKNAME, 0); }
		public ITerminalNode WEBPAGE() { return GetToken(ContactsQueryLanguageParser.WEBPAGE, 0); }
		public ITerminalNode BUSINESSPHONE() { return GetToken(ContactsQueryLanguageParser.BUSINESSPHONE, 0); }
		public ITerminalNode BUSINESSADDRESS() { return GetToken(ContactsQueryLanguageParser.BUSINESSADDRESS, 0); }
		public ITerminalNode PHONE() { return GetToken(ContactsQueryLanguageParser.PHONE, 0); }
		public FieldContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_field; } }
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitField(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class ComparisonOperatorContext : ParserRuleContext {
		public ITerminalNode EQUAL() { return GetToken(ContactsQueryLanguageParser.EQUAL, 0); }
		public ITerminalNode NOTEQUAL() { return GetToken(ContactsQueryLanguageParser.NOTEQUAL, 0); }
		public ITerminalNode LESSTHAN() { return GetToken(ContactsQueryLanguageParser.LESSTHAN, 0); }
		public ITerminalNode LESSTHANEQUAL() { return GetToken(ContactsQueryLanguageParser.LESSTHANEQUAL, 0); }
		public ITerminalNode GREATERTHAN() { return GetToken(ContactsQueryLanguageParser.GREATERTHAN, 0); }
		public ITerminalNode GREATERTHANEQUAL() { return GetToken(ContactsQueryLanguageParser.GREATERTHANEQUAL, 0); }
		public ComparisonOperatorContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_comparisonOperator; } }
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitComparisonOperator(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class ValueContext : ParserRuleContext {
		public ITerminalNode BOOLEAN() { return GetToken(ContactsQueryLanguageParser.BOOLEAN, 0); }
		public ITerminalNode INT() { return GetToken(ContactsQueryLanguageParser.INT, 0); }
		public ITerminalNode STRING() { return GetToken(ContactsQueryLanguageParser.STRING, 0); }
		public ITerminalNode TEXT() { return GetToken(ContactsQueryLanguageParser.TEXT, 0); }
		public ValueContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_value; } }
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IContactsQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IContactsQueryLanguageParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitValue(this);
			else return visitor.VisitChildren(this);
		}
	}
}
} // namespace GalreRex.Mail.QueryLanguage.Contacts
