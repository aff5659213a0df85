/*
 * Names the kind of mail server: IMAP, POP3, SMTP, Exchange, Graph, or none.
 */
namespace OfficeSuite.Mail.Common.Enums;

public enum ServerType
{
	None = 0,
	Imap = 1,
	Pop3 = 2,
	Smtp = 3,
	Exchange = 4,
	Graph = 5
}
