/*
 * Exposes a read-only string that the implementing item keeps as its To cache.
 */
namespace OfficeSuite.Mail.Common.Contracts;

public interface IHasToCache
{
	string ToCache { get; }
}
