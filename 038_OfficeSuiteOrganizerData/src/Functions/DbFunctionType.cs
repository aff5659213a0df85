/*
 * The kinds of custom function that can be bound to a SQLite connection.
 */
namespace OfficeSuite.Organizer.Data.Functions;

public enum DbFunctionType
{
	Scalar,
	Aggregate,
	Collation
}
