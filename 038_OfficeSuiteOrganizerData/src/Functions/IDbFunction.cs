/*
 * Describes a custom SQL function: its kind, its argument count, its name and the body that is
 * invoked with the SQL arguments.
 */
namespace OfficeSuite.Organizer.Data.Functions;

public interface IDbFunction
{
	DbFunctionType FunctionType { get; }

	int ArgumentsCount { get; }

	string Name { get; }

	object Invoke(object[] args);
}
