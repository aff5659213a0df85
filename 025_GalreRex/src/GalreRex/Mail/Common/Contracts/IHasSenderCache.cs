/*
 * Exposes a read-only string that the implementing item keeps as its sender cache.
 */
namespace OfficeSuite.Mail.Common.Contracts;

public interface IHasSenderCache
{
	string SenderCache { get; }
}
