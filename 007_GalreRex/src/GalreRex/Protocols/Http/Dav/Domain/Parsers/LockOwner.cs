/*
 * Abstract base whose subclasses each supply the owner as a string.
 */
namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

public abstract class LockOwner
{
	public abstract string Value { get; }
}
