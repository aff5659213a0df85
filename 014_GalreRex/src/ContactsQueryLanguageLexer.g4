// The lexer that ContactsQueryLanguageParser reads its tokens from (its tokenVocab), written for the parser:
// the tokens block keeps the parser's token numbers, and the rules follow what the
// SqlStringVisitor of this language expects of each token's text. A field name switches to the
// mode that reads its value; the value, or a closing bracket, switches back. Case is ignored.
// ContactsQueryLanguageLexer.cs is generated from this file by the ANTLR 4.13 tool:
// java -jar antlr-4.13-complete.jar -Dlanguage=CSharp -no-listener ContactsQueryLanguageLexer.g4
lexer grammar ContactsQueryLanguageLexer;

options { caseInsensitive = true; }

// The parser's tokens, in the parser's numbering.
tokens {
    FIRSTNAME, LASTNAME, FULLNAME, EMAILLIST, MAIL, COMPANY, DEPARTMENT, HOMEADDRESS,
    HOMEPHONE, IMADDRESS, JOBTITLE, CITY, MAILINGADDRESS, ADDRESS, POSTALCODE, MOBILEPHONE,
    OTHERADDRESS, PRIMARYPHONE, STATEORPROVINCE, PERSONALTITLE, NICKNAME, WEBPAGE, BUSINESSPHONE, BUSINESSADDRESS,
    PHONE, AND, OR, NOT, BOOLEAN, TEXT, STRING, INT,
    COLON, LEFT_BRACKET, RIGHT_BRACKET, WS, EQUAL, NOTEQUAL, LESSTHAN, LESSTHANEQUAL,
    GREATERTHAN, GREATERTHANEQUAL, TEXT_MODE_WS
}

FIRSTNAME_KEYWORD : 'firstname' -> type(FIRSTNAME), mode(TEXT_MODE);
LASTNAME_KEYWORD : 'lastname' -> type(LASTNAME), mode(TEXT_MODE);
FULLNAME_KEYWORD : 'fullname' -> type(FULLNAME), mode(TEXT_MODE);
EMAILLIST_KEYWORD : 'e-maillist' -> type(EMAILLIST), mode(TEXT_MODE);
MAIL_KEYWORD : 'mail' -> type(MAIL), mode(TEXT_MODE);
COMPANY_KEYWORD : 'company' -> type(COMPANY), mode(TEXT_MODE);
DEPARTMENT_KEYWORD : 'department' -> type(DEPARTMENT), mode(TEXT_MODE);
HOMEADDRESS_KEYWORD : 'homeaddress' -> type(HOMEADDRESS), mode(TEXT_MODE);
HOMEPHONE_KEYWORD : 'homephone' -> type(HOMEPHONE), mode(TEXT_MODE);
IMADDRESS_KEYWORD : 'imaddress' -> type(IMADDRESS), mode(TEXT_MODE);
JOBTITLE_KEYWORD : 'jobtitle' -> type(JOBTITLE), mode(TEXT_MODE);
CITY_KEYWORD : 'city' -> type(CITY), mode(TEXT_MODE);
MAILINGADDRESS_KEYWORD : 'mailingaddress' -> type(MAILINGADDRESS), mode(TEXT_MODE);
ADDRESS_KEYWORD : 'address' -> type(ADDRESS), mode(TEXT_MODE);
POSTALCODE_KEYWORD : 'postalcode' -> type(POSTALCODE), mode(TEXT_MODE);
MOBILEPHONE_KEYWORD : 'mobilephone' -> type(MOBILEPHONE), mode(TEXT_MODE);
OTHERADDRESS_KEYWORD : 'otheraddress' -> type(OTHERADDRESS), mode(TEXT_MODE);
PRIMARYPHONE_KEYWORD : 'primaryphone' -> type(PRIMARYPHONE), mode(TEXT_MODE);
STATEORPROVINCE_KEYWORD : 'stateorprovince' -> type(STATEORPROVINCE), mode(TEXT_MODE);
PERSONALTITLE_KEYWORD : 'personaltitle' -> type(PERSONALTITLE), mode(TEXT_MODE);
NICKNAME_KEYWORD : 'nickname' -> type(NICKNAME), mode(TEXT_MODE);
WEBPAGE_KEYWORD : 'webpage' -> type(WEBPAGE), mode(TEXT_MODE);
BUSINESSPHONE_KEYWORD : 'businessphone' -> type(BUSINESSPHONE), mode(TEXT_MODE);
BUSINESSADDRESS_KEYWORD : 'businessaddress' -> type(BUSINESSADDRESS), mode(TEXT_MODE);
PHONE_KEYWORD : 'phone' -> type(PHONE), mode(TEXT_MODE);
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
