/*
 * Lists the C# member access levels, from public to private.
 */
namespace OfficeSuite.Organizer.Data;

public enum MemberAccess
{
	Public,
	Protected,
	Internal,
	InternalProtected,
	Private
}
