/*
 * Exposes an item's subject as a read-only string for any implementing type.
 */
namespace OfficeSuite.Mail.Common.Contracts;

public interface IHasSubject
{
	string Subject { get; }
}
