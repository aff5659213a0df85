/*
 * Exposes an item's MailImportance, an Organizer enum, as a read-only property.
 */
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Mail.Common.Contracts;

public interface IHasImportance
{
	MailImportance Importance { get; }
}
