// The lexer that CalendarQueryLanguageParser reads its tokens from (its tokenVocab), written for the parser:
// the tokens block keeps the parser's token numbers, and the rules follow what the
// SqlStringVisitor of this language expects of each token's text. A field name switches to the
// mode that reads its value; the value, or a closing bracket, switches back. Case is ignored.
// CalendarQueryLanguageLexer.cs is generated from this file by the ANTLR 4.13 tool:
// java -jar antlr-4.13-complete.jar -Dlanguage=CSharp -no-listener CalendarQueryLanguageLexer.g4
lexer grammar CalendarQueryLanguageLexer;

options { caseInsensitive = true; }

// The parser's tokens, in the parser's numbering.
tokens {
    ENUM, DATE, DATE_MONTH_YEAR, DATE_YEAR, DATE_DAY, SUBJECT, CONTENT, CONTENTS,
    BODY, ORGANIZER, FROM, MEETINGLOCATION, LOCATION, ATTENDEES, TO, ATTACHMENT,
    START, END, DATEMODIFIED, MODIFIED, IMPORTANCE, SHOWTIMEAS, SHOWAS, MEETINGSTATUS,
    STATUS, ISRECURRING, RECURRING, HASATTACHMENT, HASATTACHMENTS, AND, OR, NOT,
    BOOLEAN, TEXT, STRING, INT, COLON, LEFT_BRACKET, RIGHT_BRACKET, WS,
    EQUAL, NOTEQUAL, LESSTHAN, LESSTHANEQUAL, GREATERTHAN, GREATERTHANEQUAL, TEXT_MODE_WS, DATE_MODE_WS,
    DATE_MODE_MONTH_ENUM, DATE_MODE_DAY_ENUM, DATE_MODE_TEXT, IMPORTANCE_MODE_WS, SHOWTIMEAS_MODE_WS, STATUS_MODE_WS, ISRECURRING_MODE_WS, HASATTACHMENT_MODE_WS
}

SUBJECT_KEYWORD : 'subject' -> type(SUBJECT), mode(TEXT_MODE);
CONTENT_KEYWORD : 'content' -> type(CONTENT), mode(TEXT_MODE);
CONTENTS_KEYWORD : 'contents' -> type(CONTENTS), mode(TEXT_MODE);
BODY_KEYWORD : 'body' -> type(BODY), mode(TEXT_MODE);
ORGANIZER_KEYWORD : 'organizer' -> type(ORGANIZER), mode(TEXT_MODE);
FROM_KEYWORD : 'from' -> type(FROM), mode(TEXT_MODE);
MEETINGLOCATION_KEYWORD : 'meetinglocation' -> type(MEETINGLOCATION), mode(TEXT_MODE);
LOCATION_KEYWORD : 'location' -> type(LOCATION), mode(TEXT_MODE);
ATTENDEES_KEYWORD : 'attendees' -> type(ATTENDEES), mode(TEXT_MODE);
TO_KEYWORD : 'to' -> type(TO), mode(TEXT_MODE);
ATTACHMENT_KEYWORD : 'attachment' -> type(ATTACHMENT), mode(TEXT_MODE);
START_KEYWORD : 'start' -> type(START), mode(DATE_MODE);
END_KEYWORD : 'end' -> type(END), mode(DATE_MODE);
DATEMODIFIED_KEYWORD : 'datemodified' -> type(DATEMODIFIED), mode(DATE_MODE);
MODIFIED_KEYWORD : 'modified' -> type(MODIFIED), mode(DATE_MODE);
IMPORTANCE_KEYWORD : 'importance' -> type(IMPORTANCE), mode(IMPORTANCE_MODE);
SHOWTIMEAS_KEYWORD : 'showtimeas' -> type(SHOWTIMEAS), mode(SHOWTIMEAS_MODE);
SHOWAS_KEYWORD : 'showas' -> type(SHOWAS), mode(SHOWTIMEAS_MODE);
MEETINGSTATUS_KEYWORD : 'meetingstatus' -> type(MEETINGSTATUS), mode(STATUS_MODE);
STATUS_KEYWORD : 'status' -> type(STATUS), mode(STATUS_MODE);
ISRECURRING_KEYWORD : 'isrecurring' -> type(ISRECURRING), mode(BOOLEAN_MODE);
RECURRING_KEYWORD : 'recurring' -> type(RECURRING), mode(BOOLEAN_MODE);
HASATTACHMENT_KEYWORD : 'hasattachment' -> type(HASATTACHMENT), mode(BOOLEAN_MODE);
HASATTACHMENTS_KEYWORD : 'hasattachments' -> type(HASATTACHMENTS), mode(BOOLEAN_MODE);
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

mode SHOWTIMEAS_MODE;
SHOWTIMEAS_SPACE : SPACES -> skip;
SHOWTIMEAS_COLON : ':' -> type(COLON);
SHOWTIMEAS_EQUAL : '=' -> type(EQUAL);
SHOWTIMEAS_NOTEQUAL : ('<>' | '!=') -> type(NOTEQUAL);
SHOWTIMEAS_LESSTHAN : '<' -> type(LESSTHAN);
SHOWTIMEAS_LESSTHANEQUAL : '<=' -> type(LESSTHANEQUAL);
SHOWTIMEAS_GREATERTHAN : '>' -> type(GREATERTHAN);
SHOWTIMEAS_GREATERTHANEQUAL : '>=' -> type(GREATERTHANEQUAL);
SHOWTIMEAS_LEFT_BRACKET : '(' -> type(LEFT_BRACKET);
SHOWTIMEAS_RIGHT_BRACKET : ')' -> type(RIGHT_BRACKET), mode(DEFAULT_MODE);
SHOWTIMEAS_MODE_ENUM : ('free' | 'tentative' | 'busy' | 'out' SPACES? 'of' SPACES? 'office' | 'working' SPACES? 'elsewhere') -> type(ENUM), mode(DEFAULT_MODE);
SHOWTIMEAS_STRING : QUOTED -> type(STRING), mode(DEFAULT_MODE);
SHOWTIMEAS_TEXT : WORD -> type(TEXT), mode(DEFAULT_MODE);

mode STATUS_MODE;
STATUS_SPACE : SPACES -> skip;
STATUS_COLON : ':' -> type(COLON);
STATUS_EQUAL : '=' -> type(EQUAL);
STATUS_NOTEQUAL : ('<>' | '!=') -> type(NOTEQUAL);
STATUS_LESSTHAN : '<' -> type(LESSTHAN);
STATUS_LESSTHANEQUAL : '<=' -> type(LESSTHANEQUAL);
STATUS_GREATERTHAN : '>' -> type(GREATERTHAN);
STATUS_GREATERTHANEQUAL : '>=' -> type(GREATERTHANEQUAL);
STATUS_LEFT_BRACKET : '(' -> type(LEFT_BRACKET);
STATUS_RIGHT_BRACKET : ')' -> type(RIGHT_BRACKET), mode(DEFAULT_MODE);
STATUS_MODE_ENUM : ('organized' | 'organizer' | 'accepted' | 'tentative' | 'declined' | 'not' SPACES? 'responded' | 'pending' SPACES? 'response') -> type(ENUM), mode(DEFAULT_MODE);
STATUS_STRING : QUOTED -> type(STRING), mode(DEFAULT_MODE);
STATUS_TEXT : WORD -> type(TEXT), mode(DEFAULT_MODE);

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
