/*
 * Lock scope values; default(LockScope) is Shared, since it is 0.
 */
namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

public enum LockScope
{
    Shared,
    Exclusive
}
