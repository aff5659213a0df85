/*
 * Exposes an item's size as a read-only unsigned 64-bit number.
 */
namespace OfficeSuite.Mail.Common.Contracts;

public interface IHasSize
{
	ulong Size { get; }
}
