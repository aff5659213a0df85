/*
 * Exposes a read-only MailMessageFlags value for an item's combined flags.
 */
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Common.Contracts;

public interface IHasCombinedFlags
{
	MailMessageFlags CombinedFlags { get; }
}
