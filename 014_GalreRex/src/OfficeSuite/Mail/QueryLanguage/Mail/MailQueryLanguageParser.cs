namespace OfficeSuite.Mail.QueryLanguage.Mail {
    using System;
    using Antlr4.Runtime;
    using Antlr4.Runtime.Atn;
    using Antlr4.Runtime.Misc;
    using Antlr4.Runtime.Tree;
    using DFA = Antlr4.Runtime.Dfa.DFA;

    [System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
    [System.CLSCompliant(false)]
    public class MailQueryLanguageParser : Parser {
        public const int
		    FILESIZE=1, ENUM=2, DATE=3, DATE_MONTH_YEAR=4, DATE_YEAR=5, DATE_DAY=6, 
		    CONTENT=7, CONTENTS=8, BODY=9, ATTACHMENT=10, FROM=11, SUBJECT=12, TO=13, 
		    CC=14, BCC=15, IMPORTANCE=16, HASATTACHMENT=17, HASATTACHMENTS=18, AND=19, 
		    OR=20, NOT=21, HASFLAG=22, MESSAGESIZE=23, RECEIVED=24, SENT=25, READ=26, 
		    BOOLEAN=27, TEXT=28, STRING=29, INT=30, COLON=31, LEFT_BRACKET=32, RIGHT_BRACKET=33, 
		    WS=34, EQUAL=35, NOTEQUAL=36, LESSTHAN=37, LESSTHANEQUAL=38, GREATERTHAN=39, 
		    GREATERTHANEQUAL=40, TEXT_MODE_WS=41, DATE_MODE_WS=42, DATE_MODE_MONTH_ENUM=43, 
		    DATE_MODE_DAY_ENUM=44, DATE_MODE_TEXT=45, MESSAGESIZE_MODE_WS=46, MESSAGESIZE_MODE_TEXT=47, 
		    HASFLAG_MODE_WS=48, READ_MODE_WS=49, HASATTACHMENT_MODE_WS=50, IMPORTANCE_MODE_WS=51;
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
		    null, null, null, null, null, null, null, "':'", "'('", "')'", null, 
		    "'='", null, "'<'", null, "'>'"
	    };
        private static readonly string[] _SymbolicNames = {
		    null, "FILESIZE", "ENUM", "DATE", "DATE_MONTH_YEAR", "DATE_YEAR", "DATE_DAY", 
		    "CONTENT", "CONTENTS", "BODY", "ATTACHMENT", "FROM", "SUBJECT", "TO", 
		    "CC", "BCC", "IMPORTANCE", "HASATTACHMENT", "HASATTACHMENTS", "AND", 
		    "OR", "NOT", "HASFLAG", "MESSAGESIZE", "RECEIVED", "SENT", "READ", "BOOLEAN", 
		    "TEXT", "STRING", "INT", "COLON", "LEFT_BRACKET", "RIGHT_BRACKET", "WS", 
		    "EQUAL", "NOTEQUAL", "LESSTHAN", "LESSTHANEQUAL", "GREATERTHAN", "GREATERTHANEQUAL", 
		    "TEXT_MODE_WS", "DATE_MODE_WS", "DATE_MODE_MONTH_ENUM", "DATE_MODE_DAY_ENUM", 
		    "DATE_MODE_TEXT", "MESSAGESIZE_MODE_WS", "MESSAGESIZE_MODE_TEXT", "HASFLAG_MODE_WS", 
		    "READ_MODE_WS", "HASATTACHMENT_MODE_WS", "IMPORTANCE_MODE_WS"
	    };
        public static readonly IVocabulary DefaultVocabulary = new Vocabulary(_LiteralNames, _SymbolicNames);

        [System.Obsolete("Use Vocabulary instead.")]
        public static readonly string[] tokenNames = GenerateTokenNames(DefaultVocabulary, _SymbolicNames.Length);

        public static readonly string _serializedATN = "";

        public static readonly ATN _ATN = new ATNDeserializer().Deserialize(_serializedATN.ToCharArray());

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
        public override string[] TokenNames {
            get {
                return tokenNames;
            }
        }

        [NotNull]
        public override IVocabulary Vocabulary {
            get {
                return DefaultVocabulary;
            }
        }

        public override string GrammarFileName { get { return "MailQueryLanguageParser.g4"; } }

        public override string[] RuleNames { get { return ruleNames; } }

        public override string SerializedAtn { get { return _serializedATN; } }

        public MailQueryLanguageParser(ITokenStream input) : base(input) {
            _interp = new ParserATNSimulator(this, _ATN);
        }
		[RuleVersion(0)]
		public OrganizerQueryLanguageContext organizerQueryLanguage() {
			OrganizerQueryLanguageContext _localctx = new OrganizerQueryLanguageContext(_ctx, State);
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
				_errHandler.ReportError(this, re);
				_errHandler.Recover(this, re);
			}
			finally {
				ExitRule();
			}
			return _localctx;
		}
        public class OrganizerQueryLanguageContext : ParserRuleContext {
		    public SearchConditionContext searchCondition() {
			    return GetRuleContext<SearchConditionContext>(0);
		    }
		    public ITerminalNode Eof() { return GetToken(MailQueryLanguageParser.Eof, 0); }
		    public OrganizerQueryLanguageContext(ParserRuleContext parent, int invokingState)
			    : base(parent, invokingState)
		    {
		    }
		    public override int RuleIndex { get { return RULE_organizerQueryLanguage; } }
		    public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			    IMailQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IMailQueryLanguageParserVisitor<TResult>;
			    if (typedVisitor != null) return typedVisitor.VisitOrganizerQueryLanguage(this);
			    else return visitor.VisitChildren(this);
		    }
	    }

		[RuleVersion(0)]
		public SearchConditionContext searchCondition() {
			SearchConditionContext _localctx = new SearchConditionContext(_ctx, State);
			EnterRule(_localctx, 2, RULE_searchCondition);
			int _la;
			try {
				EnterOuterAlt(_localctx, 1);
				{
				State = 21;
				searchConditionAnd();
				State = 26;
				_errHandler.Sync(this);
				_la = _input.La(1);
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
        public class SearchConditionContext : ParserRuleContext {
		    public SearchConditionAndContext[] searchConditionAnd() {
			    return GetRuleContexts<SearchConditionAndContext>();
		    }
		    public SearchConditionAndContext searchConditionAnd(int i) {
			    return GetRuleContext<SearchConditionAndContext>(i);
		    }
		    public ITerminalNode[] OR() { return GetTokens(MailQueryLanguageParser.OR); }
		    public ITerminalNode OR(int i) {
			    return GetToken(MailQueryLanguageParser.OR, i);
		    }
		    public SearchConditionContext(ParserRuleContext parent, int invokingState)
			    : base(parent, invokingState)
		    {
		    }
		    public override int RuleIndex { get { return RULE_searchCondition; } }
		    public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			    IMailQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IMailQueryLanguageParserVisitor<TResult>;
			    if (typedVisitor != null) return typedVisitor.VisitSearchCondition(this);
			    else return visitor.VisitChildren(this);
		    }
	    }

		[RuleVersion(0)]
		public SearchConditionAndContext searchConditionAnd() {
			SearchConditionAndContext _localctx = new SearchConditionAndContext(_ctx, State);
			EnterRule(_localctx, 4, RULE_searchConditionAnd);
			int _la;
			try {
				EnterOuterAlt(_localctx, 1);
				{
				State = 29;
				searchConditionNot();
				State = 36;
				_errHandler.Sync(this);
				_la = _input.La(1);
				while ((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << FILESIZE) | (1L << ENUM) | (1L << DATE) | (1L << DATE_MONTH_YEAR) | (1L << DATE_YEAR) | (1L << DATE_DAY) | (1L << CONTENT) | (1L << CONTENTS) | (1L << BODY) | (1L << ATTACHMENT) | (1L << FROM) | (1L << SUBJECT) | (1L << TO) | (1L << CC) | (1L << BCC) | (1L << IMPORTANCE) | (1L << HASATTACHMENT) | (1L << HASATTACHMENTS) | (1L << AND) | (1L << NOT) | (1L << HASFLAG) | (1L << MESSAGESIZE) | (1L << RECEIVED) | (1L << SENT) | (1L << READ) | (1L << BOOLEAN) | (1L << TEXT) | (1L << STRING) | (1L << INT) | (1L << LEFT_BRACKET))) != 0)) {
					{
					{
					State = 31;
					_errHandler.Sync(this);
					_la = _input.La(1);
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
        public class SearchConditionAndContext : ParserRuleContext {
		    public SearchConditionNotContext[] searchConditionNot() {
			    return GetRuleContexts<SearchConditionNotContext>();
		    }
		    public SearchConditionNotContext searchConditionNot(int i) {
			    return GetRuleContext<SearchConditionNotContext>(i);
		    }
		    public ITerminalNode[] AND() { return GetTokens(MailQueryLanguageParser.AND); }
		    public ITerminalNode AND(int i) {
			    return GetToken(MailQueryLanguageParser.AND, i);
		    }
		    public SearchConditionAndContext(ParserRuleContext parent, int invokingState)
			    : base(parent, invokingState)
		    {
		    }
		    public override int RuleIndex { get { return RULE_searchConditionAnd; } }
		    public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			    IMailQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IMailQueryLanguageParserVisitor<TResult>;
			    if (typedVisitor != null) return typedVisitor.VisitSearchConditionAnd(this);
			    else return visitor.VisitChildren(this);
		    }
	    }

		[RuleVersion(0)]
		public SearchConditionNotContext searchConditionNot() {
			SearchConditionNotContext _localctx = new SearchConditionNotContext(_ctx, State);
			EnterRule(_localctx, 6, RULE_searchConditionNot);
			int _la;
			try {
				EnterOuterAlt(_localctx, 1);
				{
				State = 40;
				_errHandler.Sync(this);
				_la = _input.La(1);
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
				_errHandler.ReportError(this, re);
				_errHandler.Recover(this, re);
			}
			finally {
				ExitRule();
			}
			return _localctx;
		}
        public class SearchConditionNotContext : ParserRuleContext {
		    public ExprContext expr() {
			    return GetRuleContext<ExprContext>(0);
		    }
		    public ITerminalNode NOT() { return GetToken(MailQueryLanguageParser.NOT, 0); }
		    public SearchConditionNotContext(ParserRuleContext parent, int invokingState)
			    : base(parent, invokingState)
		    {
		    }
		    public override int RuleIndex { get { return RULE_searchConditionNot; } }
		    public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			    IMailQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IMailQueryLanguageParserVisitor<TResult>;
			    if (typedVisitor != null) return typedVisitor.VisitSearchConditionNot(this);
			    else return visitor.VisitChildren(this);
		    }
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
					State = 44;
					field();
					State = 53;
					_errHandler.Sync(this);
					switch ( Interpreter.AdaptivePredict(_input,6,_ctx) ) {
					case 1:
						{
						State = 45;
						Match(COLON);
						State = 47;
						_errHandler.Sync(this);
						_la = _input.La(1);
						if ((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << EQUAL) | (1L << NOTEQUAL) | (1L << LESSTHAN) | (1L << LESSTHANEQUAL) | (1L << GREATERTHAN) | (1L << GREATERTHANEQUAL))) != 0)) {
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
						_errHandler.Sync(this);
						_la = _input.La(1);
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
				_errHandler.ReportError(this, re);
				_errHandler.Recover(this, re);
			}
			finally {
				ExitRule();
			}
			return _localctx;
		}
        public class ExprContext : ParserRuleContext {
		    public FieldContext field() {
			    return GetRuleContext<FieldContext>(0);
		    }
		    public ValueExprContext valueExpr() {
			    return GetRuleContext<ValueExprContext>(0);
		    }
		    public ITerminalNode COLON() { return GetToken(MailQueryLanguageParser.COLON, 0); }
		    public ComparisonOperatorContext comparisonOperator() {
			    return GetRuleContext<ComparisonOperatorContext>(0);
		    }
		    public ITerminalNode LEFT_BRACKET() { return GetToken(MailQueryLanguageParser.LEFT_BRACKET, 0); }
		    public SearchConditionContext searchCondition() {
			    return GetRuleContext<SearchConditionContext>(0);
		    }
		    public ITerminalNode RIGHT_BRACKET() { return GetToken(MailQueryLanguageParser.RIGHT_BRACKET, 0); }
		    public ExprContext(ParserRuleContext parent, int invokingState)
			    : base(parent, invokingState)
		    {
		    }
		    public override int RuleIndex { get { return RULE_expr; } }
		    public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			    IMailQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IMailQueryLanguageParserVisitor<TResult>;
			    if (typedVisitor != null) return typedVisitor.VisitExpr(this);
			    else return visitor.VisitChildren(this);
		    }
	    }

		[RuleVersion(0)]
		public ValueExprContext valueExpr() {
			ValueExprContext _localctx = new ValueExprContext(_ctx, State);
			EnterRule(_localctx, 10, RULE_valueExpr);
			try {
				State = 69;
				_errHandler.Sync(this);
				switch (_input.La(1)) {
				case FILESIZE:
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
        public class ValueExprContext : ParserRuleContext {
		    public ITerminalNode LEFT_BRACKET() { return GetToken(MailQueryLanguageParser.LEFT_BRACKET, 0); }
		    public ValueContext value() {
			    return GetRuleContext<ValueContext>(0);
		    }
		    public ITerminalNode RIGHT_BRACKET() { return GetToken(MailQueryLanguageParser.RIGHT_BRACKET, 0); }
		    public ValueExprContext(ParserRuleContext parent, int invokingState)
			    : base(parent, invokingState)
		    {
		    }
		    public override int RuleIndex { get { return RULE_valueExpr; } }
		    public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			    IMailQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IMailQueryLanguageParserVisitor<TResult>;
			    if (typedVisitor != null) return typedVisitor.VisitValueExpr(this);
			    else return visitor.VisitChildren(this);
		    }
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
				if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << CONTENT) | (1L << CONTENTS) | (1L << BODY) | (1L << ATTACHMENT) | (1L << FROM) | (1L << SUBJECT) | (1L << TO) | (1L << CC) | (1L << BCC) | (1L << IMPORTANCE) | (1L << HASATTACHMENT) | (1L << HASATTACHMENTS) | (1L << DATE) | (1L << MESSAGESIZE) | (1L << RECEIVED) | (1L << HASFLAG) | (1L << SENT) | (1L << READ))) != 0)) ) {
				_errHandler.RecoverInline(this);
				}
				else {
					if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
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
        public class FieldContext : ParserRuleContext {
		    public ITerminalNode SUBJECT() { return GetToken(MailQueryLanguageParser.SUBJECT, 0); }
		    public ITerminalNode BODY() { return GetToken(MailQueryLanguageParser.BODY, 0); }
		    public ITerminalNode CONTENT() { return GetToken(MailQueryLanguageParser.CONTENT, 0); }
		    public ITerminalNode CONTENTS() { return GetToken(MailQueryLanguageParser.CONTENTS, 0); }
		    public ITerminalNode ATTACHMENT() { return GetToken(MailQueryLanguageParser.ATTACHMENT, 0); }
		    public ITerminalNode FROM() { return GetToken(MailQueryLanguageParser.FROM, 0); }
		    public ITerminalNode TO() { return GetToken(MailQueryLanguageParser.TO, 0); }
		    public ITerminalNode CC() { return GetToken(MailQueryLanguageParser.CC, 0); }
		    public ITerminalNode BCC() { return GetToken(MailQueryLanguageParser.BCC, 0); }
		    public ITerminalNode IMPORTANCE() { return GetToken(MailQueryLanguageParser.IMPORTANCE, 0); }
		    public ITerminalNode HASATTACHMENT() { return GetToken(MailQueryLanguageParser.HASATTACHMENT, 0); }
		    public ITerminalNode HASATTACHMENTS() { return GetToken(MailQueryLanguageParser.HASATTACHMENTS, 0); }
		    public ITerminalNode DATE() { return GetToken(MailQueryLanguageParser.DATE, 0); }
		    public ITerminalNode MESSAGESIZE() { return GetToken(MailQueryLanguageParser.MESSAGESIZE, 0); }
		    public ITerminalNode RECEIVED() { return GetToken(MailQueryLanguageParser.RECEIVED, 0); }
		    public ITerminalNode HASFLAG() { return GetToken(MailQueryLanguageParser.HASFLAG, 0); }
		    public ITerminalNode SENT() { return GetToken(MailQueryLanguageParser.SENT, 0); }
		    public ITerminalNode READ() { return GetToken(MailQueryLanguageParser.READ, 0); }
		    public FieldContext(ParserRuleContext parent, int invokingState)
			    : base(parent, invokingState)
		    {
		    }
		    public override int RuleIndex { get { return RULE_field; } }
		    public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			    IMailQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IMailQueryLanguageParserVisitor<TResult>;
			    if (typedVisitor != null) return typedVisitor.VisitField(this);
			    else return visitor.VisitChildren(this);
		    }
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
				if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << EQUAL) | (1L << NOTEQUAL) | (1L << LESSTHAN) | (1L << LESSTHANEQUAL) | (1L << GREATERTHAN) | (1L << GREATERTHANEQUAL))) != 0)) ) {
				_errHandler.RecoverInline(this);
				}
				else {
					if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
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
        public class ComparisonOperatorContext : ParserRuleContext {
		    public ITerminalNode EQUAL() { return GetToken(MailQueryLanguageParser.EQUAL, 0); }
		    public ITerminalNode NOTEQUAL() { return GetToken(MailQueryLanguageParser.NOTEQUAL, 0); }
		    public ITerminalNode LESSTHAN() { return GetToken(MailQueryLanguageParser.LESSTHAN, 0); }
		    public ITerminalNode LESSTHANEQUAL() { return GetToken(MailQueryLanguageParser.LESSTHANEQUAL, 0); }
		    public ITerminalNode GREATERTHAN() { return GetToken(MailQueryLanguageParser.GREATERTHAN, 0); }
		    public ITerminalNode GREATERTHANEQUAL() { return GetToken(MailQueryLanguageParser.GREATERTHANEQUAL, 0); }
		    public ComparisonOperatorContext(ParserRuleContext parent, int invokingState)
			    : base(parent, invokingState)
		    {
		    }
		    public override int RuleIndex { get { return RULE_comparisonOperator; } }
		    public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			    IMailQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IMailQueryLanguageParserVisitor<TResult>;
			    if (typedVisitor != null) return typedVisitor.VisitComparisonOperator(this);
			    else return visitor.VisitChildren(this);
		    }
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
				if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << FILESIZE) | (1L << ENUM) | (1L << DATE) | (1L << DATE_MONTH_YEAR) | (1L << DATE_YEAR) | (1L << DATE_DAY) | (1L << BOOLEAN) | (1L << TEXT) | (1L << STRING) | (1L << INT))) != 0)) ) {
				_errHandler.RecoverInline(this);
				}
				else {
					if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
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
        public class ValueContext : ParserRuleContext {
		    public ITerminalNode BOOLEAN() { return GetToken(MailQueryLanguageParser.BOOLEAN, 0); }
		    public ITerminalNode ENUM() { return GetToken(MailQueryLanguageParser.ENUM, 0); }
		    public ITerminalNode INT() { return GetToken(MailQueryLanguageParser.INT, 0); }
		    public ITerminalNode FILESIZE() { return GetToken(MailQueryLanguageParser.FILESIZE, 0); }
		    public ITerminalNode DATE() { return GetToken(MailQueryLanguageParser.DATE, 0); }
		    public ITerminalNode DATE_MONTH_YEAR() { return GetToken(MailQueryLanguageParser.DATE_MONTH_YEAR, 0); }
		    public ITerminalNode DATE_YEAR() { return GetToken(MailQueryLanguageParser.DATE_YEAR, 0); }
		    public ITerminalNode DATE_DAY() { return GetToken(MailQueryLanguageParser.DATE_DAY, 0); }
		    public ITerminalNode STRING() { return GetToken(MailQueryLanguageParser.STRING, 0); }
		    public ITerminalNode TEXT() { return GetToken(MailQueryLanguageParser.TEXT, 0); }
		    public ValueContext(ParserRuleContext parent, int invokingState)
			    : base(parent, invokingState)
		    {
		    }
		    public override int RuleIndex { get { return RULE_value; } }
		    public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			    IMailQueryLanguageParserVisitor<TResult> typedVisitor = visitor as IMailQueryLanguageParserVisitor<TResult>;
			    if (typedVisitor != null) return typedVisitor.VisitValue(this);
			    else return visitor.VisitChildren(this);
		    }
	    }
    }
}
