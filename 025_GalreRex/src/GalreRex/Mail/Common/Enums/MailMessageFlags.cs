/*
 * Bit flags for a message's state. Only Forwarded has a Description, holding the keyword text
 * $Forwarded.
 */
using System;
using System.ComponentModel;

namespace OfficeSuite.Mail.Common.Enums;

[Flags]
public enum MailMessageFlags
{
	None = 0,
	Seen = 1,
	Answered = 2,
	Flagged = 4,
	Deleted = 8,
	Draft = 16,
	Recent = 32,
	UserDefined = 64,

	[Description("$Forwarded")]
	Forwarded = 128,
}
