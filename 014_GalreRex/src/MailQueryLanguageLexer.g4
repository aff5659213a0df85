// The lexer that MailQueryLanguageParser reads its tokens from (its tokenVocab), written for the parser:
// the tokens block keeps the parser's token numbers, and the rules follow what the
// SqlStringVisitor of this language expects of each token's text. A field name switches to the
// mode that reads its value; the value, or a closing bracket, switches back. Case is ignored.
// MailQueryLanguageLexer.cs is generated from this file by the ANTLR 4.13 tool:
// java -jar antlr-4.13-complete.jar -Dlanguage=CSharp -no-listener MailQueryLanguageLexer.g4
lexer grammar MailQueryLanguageLexer;

options { caseInsensitive = true; }

// The parser's tokens, in the parser's numbering.
tokens {
    FILESIZE, ENUM, DATE, DATE_MONTH_YEAR, DATE_YEAR, DATE_DAY, CONTENT, CONTENTS,
    BODY, ATTACHMENT, FROM, SUBJECT, TO, CC, BCC, IMPORTANCE,
    HASATTACHMENT, HASATTACHMENTS, AND, OR, NOT, HASFLAG, MESSAGESIZE, RECEIVED,
    SENT, READ, BOOLEAN, TEXT, STRING, INT, COLON, LEFT_BRACKET,
    RIGHT_BRACKET, WS, EQUAL, NOTEQUAL, LESSTHAN, LESSTHANEQUAL, GREATERTHAN, GREATERTHANEQUAL,
    TEXT_MODE_WS, DATE_MODE_WS, DATE_MODE_MONTH_ENUM, DATE_MODE_DAY_ENUM, DATE_MODE_TEXT, MESSAGESIZE_MODE_WS, MESSAGESIZE_MODE_TEXT, HASFLAG_MODE_WS,
    READ_MODE_WS, HASATTACHMENT_MODE_WS, IMPORTANCE_MODE_WS
}

CONTENT_KEYWORD : 'content' -> type(CONTENT), mode(TEXT_MODE);
CONTENTS_KEYWORD : 'contents' -> type(CONTENTS), mode(TEXT_MODE);
BODY_KEYWORD : 'body' -> type(BODY), mode(TEXT_MODE);
ATTACHMENT_KEYWORD : 'attachment' -> type(ATTACHMENT), mode(TEXT_MODE);
FROM_KEYWORD : 'from' -> type(FROM), mode(TEXT_MODE);
SUBJECT_KEYWORD : 'subject' -> type(SUBJECT), mode(TEXT_MODE);
TO_KEYWORD : 'to' -> type(TO), mode(TEXT_MODE);
CC_KEYWORD : 'cc' -> type(CC), mode(TEXT_MODE);
BCC_KEYWORD : 'bcc' -> type(BCC), mode(TEXT_MODE);
IMPORTANCE_KEYWORD : 'importance' -> type(IMPORTANCE), mode(IMPORTANCE_MODE);
HASATTACHMENT_KEYWORD : 'hasattachment' -> type(HASATTACHMENT), mode(BOOLEAN_MODE);
HASATTACHMENTS_KEYWORD : 'hasattachments' -> type(HASATTACHMENTS), mode(BOOLEAN_MODE);
DATE_KEYWORD : 'date' -> type(DATE), mode(DATE_MODE);
HASFLAG_KEYWORD : 'hasflag' -> type(HASFLAG), mode(BOOLEAN_MODE);
MESSAGESIZE_KEYWORD : 'messagesize' -> type(MESSAGESIZE), mode(MESSAGESIZE_MODE);
RECEIVED_KEYWORD : 'received' -> type(RECEIVED), mode(DATE_MODE);
SENT_KEYWORD : 'sent' -> type(SENT), mode(DATE_MODE);
READ_KEYWORD : 'read' -> type(READ), mode(BOOLEAN_MODE);
AND_OPERATOR : 'and' -> type(AND);
OR_OPERATOR : 'or' -> type(OR);
NOT_OPERATOR : 'not' -> type(NOT);
STRING_VALUE : QUOTED -> type(STRING);
TEXT_VALUE : WORD -> type(TEXT);
WHITE_SPACE : SPACES -> skip;
SIGN_COLON : ':' -> type(COLON);
SIGN_EQUAL : '=' -> type(EQUAL);
SIGN_NOTEQUAL : ('<>' | '!=') -> type(NOTEQUAL);
SIGN_LESSTHAN : '<' -> type(LESSTHAN);
SIGN_LESSTHANEQUAL : '<=' -> type(LESSTHANEQUAL);
SIGN_GREATERTHAN : '>' -> type(GREATERTHAN);
SIGN_GREATERTHANEQUAL : '>=' -> type(GREATERTHANEQUAL);
SIGN_LEFT_BRACKET : '(' -> type(LEFT_BRACKET);
SIGN_RIGHT_BRACKET : ')' -> type(RIGHT_BRACKET);

fragment SPACES : [ \t\r\n]+;
fragment QUOTED : '"' ~'"'* '"';
fragment WORD : ~[ \t\r\n:()=<>!"]+;
fragment DIGIT : [0-9];
fragment MONTH : 'jan' 'uary'? | 'feb' 'ruary'? | 'mar' 'ch'? | 'apr' 'il'? | 'may' | 'jun' 'e'? | 'jul' 'y'?
               | 'aug' 'ust'? | 'sep' 'tember'? | 'oct' 'ober'? | 'nov' 'ember'? | 'dec' 'ember'?;
fragment DAY : 'sun' 'day'? | 'mon' 'day'? | 'tue' 'sday'? | 'wed' 'nesday'? | 'thu' 'rsday'? | 'fri' 'day'? | 'sat' 'urday'?;
fragment BOOL : 'true' | 'false' | 'yes' | 'no';

mode TEXT_MODE;
TEXT_SPACE : SPACES -> skip;
TEXT_COLON : ':' -> type(COLON);
TEXT_EQUAL : '=' -> type(EQUAL);
TEXT_NOTEQUAL : ('<>' | '!=') -> type(NOTEQUAL);
TEXT_LESSTHAN : '<' -> type(LESSTHAN);
TEXT_LESSTHANEQUAL : '<=' -> type(LESSTHANEQUAL);
TEXT_GREATERTHAN : '>' -> type(GREATERTHAN);
TEXT_GREATERTHANEQUAL : '>=' -> type(GREATERTHANEQUAL);
TEXT_LEFT_BRACKET : '(' -> type(LEFT_BRACKET);
TEXT_RIGHT_BRACKET : ')' -> type(RIGHT_BRACKET), mode(DEFAULT_MODE);
TEXT_STRING : QUOTED -> type(STRING), mode(DEFAULT_MODE);
TEXT_TEXT : WORD -> type(TEXT), mode(DEFAULT_MODE);

mode IMPORTANCE_MODE;
IMPORTANCE_SPACE : SPACES -> skip;
IMPORTANCE_COLON : ':' -> type(COLON);
IMPORTANCE_EQUAL : '=' -> type(EQUAL);
IMPORTANCE_NOTEQUAL : ('<>' | '!=') -> type(NOTEQUAL);
IMPORTANCE_LESSTHAN : '<' -> type(LESSTHAN);
IMPORTANCE_LESSTHANEQUAL : '<=' -> type(LESSTHANEQUAL);
IMPORTANCE_GREATERTHAN : '>' -> type(GREATERTHAN);
IMPORTANCE_GREATERTHANEQUAL : '>=' -> type(GREATERTHANEQUAL);
IMPORTANCE_LEFT_BRACKET : '(' -> type(LEFT_BRACKET);
IMPORTANCE_RIGHT_BRACKET : ')' -> type(RIGHT_BRACKET), mode(DEFAULT_MODE);
IMPORTANCE_MODE_ENUM : ('low' | 'normal' | 'high') -> type(ENUM), mode(DEFAULT_MODE);
IMPORTANCE_STRING : QUOTED -> type(STRING), mode(DEFAULT_MODE);
IMPORTANCE_TEXT : WORD -> type(TEXT), mode(DEFAULT_MODE);

mode BOOLEAN_MODE;
BOOLEAN_SPACE : SPACES -> skip;
BOOLEAN_COLON : ':' -> type(COLON);
BOOLEAN_EQUAL : '=' -> type(EQUAL);
BOOLEAN_NOTEQUAL : ('<>' | '!=') -> type(NOTEQUAL);
BOOLEAN_LESSTHAN : '<' -> type(LESSTHAN);
BOOLEAN_LESSTHANEQUAL : '<=' -> type(LESSTHANEQUAL);
BOOLEAN_GREATERTHAN : '>' -> type(GREATERTHAN);
BOOLEAN_GREATERTHANEQUAL : '>=' -> type(GREATERTHANEQUAL);
BOOLEAN_LEFT_BRACKET : '(' -> type(LEFT_BRACKET);
BOOLEAN_RIGHT_BRACKET : ')' -> type(RIGHT_BRACKET), mode(DEFAULT_MODE);
BOOLEAN_MODE_VALUE : (BOOL) -> type(BOOLEAN), mode(DEFAULT_MODE);

mode DATE_MODE;
DATE_SPACE : SPACES -> skip;
DATE_COLON : ':' -> type(COLON);
DATE_EQUAL : '=' -> type(EQUAL);
DATE_NOTEQUAL : ('<>' | '!=') -> type(NOTEQUAL);
DATE_LESSTHAN : '<' -> type(LESSTHAN);
DATE_LESSTHANEQUAL : '<=' -> type(LESSTHANEQUAL);
DATE_GREATERTHAN : '>' -> type(GREATERTHAN);
DATE_GREATERTHANEQUAL : '>=' -> type(GREATERTHANEQUAL);
DATE_LEFT_BRACKET : '(' -> type(LEFT_BRACKET);
DATE_RIGHT_BRACKET : ')' -> type(RIGHT_BRACKET), mode(DEFAULT_MODE);
DATE_MODE_DATE : (DIGIT+ ([/.-] DIGIT+)+) -> type(DATE), mode(DEFAULT_MODE);
DATE_MODE_YEAR : (DIGIT DIGIT DIGIT DIGIT) -> type(DATE_YEAR), mode(DEFAULT_MODE);
DATE_MODE_MONTH : (MONTH (SPACES? DIGIT DIGIT (DIGIT DIGIT)?)?) -> type(DATE_MONTH_YEAR), mode(DEFAULT_MODE);
DATE_MODE_DAY : (DAY) -> type(DATE_DAY), mode(DEFAULT_MODE);
DATE_MODE_ENUM : ('today' | 'yesterday' | 'tomorrow' | ('last' | 'this' | 'next') SPACES? ('week' | 'month' | 'year')) -> type(ENUM), mode(DEFAULT_MODE);
DATE_STRING : QUOTED -> type(STRING), mode(DEFAULT_MODE);
DATE_TEXT : WORD -> type(TEXT), mode(DEFAULT_MODE);

mode MESSAGESIZE_MODE;
MESSAGESIZE_SPACE : SPACES -> skip;
MESSAGESIZE_COLON : ':' -> type(COLON);
MESSAGESIZE_EQUAL : '=' -> type(EQUAL);
MESSAGESIZE_NOTEQUAL : ('<>' | '!=') -> type(NOTEQUAL);
MESSAGESIZE_LESSTHAN : '<' -> type(LESSTHAN);
MESSAGESIZE_LESSTHANEQUAL : '<=' -> type(LESSTHANEQUAL);
MESSAGESIZE_GREATERTHAN : '>' -> type(GREATERTHAN);
MESSAGESIZE_GREATERTHANEQUAL : '>=' -> type(GREATERTHANEQUAL);
MESSAGESIZE_LEFT_BRACKET : '(' -> type(LEFT_BRACKET);
MESSAGESIZE_RIGHT_BRACKET : ')' -> type(RIGHT_BRACKET), mode(DEFAULT_MODE);
MESSAGESIZE_MODE_SIZE : (DIGIT+ SPACES? ('b' | 'kb' | 'mb' | 'gb')?) -> type(FILESIZE), mode(DEFAULT_MODE);
MESSAGESIZE_MODE_ENUM : ('tiny' | 'small' | 'medium' | 'large' | 'very' SPACES? 'large' | 'huge' | 'enormous') -> type(ENUM), mode(DEFAULT_MODE);
MESSAGESIZE_STRING : QUOTED -> type(STRING), mode(DEFAULT_MODE);
MESSAGESIZE_TEXT : WORD -> type(TEXT), mode(DEFAULT_MODE);
