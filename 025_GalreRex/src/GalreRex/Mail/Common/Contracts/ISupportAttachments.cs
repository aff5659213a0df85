/*
 * Exposes a read-only flag telling whether an item has attachments.
 */
namespace OfficeSuite.Mail.Common.Contracts;

public interface ISupportAttachments
{
	bool HasAttachments { get; }
}
