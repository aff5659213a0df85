/*
 * Exposes settable original message flags together with an int of modified flag bits.
 */
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Common.Contracts;

public interface IHasFlags
{
	int ModifiedFlagsBits { get; set; }
	MailMessageFlags OriginalFlags { get; set; }
}
