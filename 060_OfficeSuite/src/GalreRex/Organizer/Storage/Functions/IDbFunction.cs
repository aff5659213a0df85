/*
 * Describes a database function by its kind, name and argument count, and lets callers invoke it.
 */
namespace OfficeSuite.Organizer.Storage.Functions
{
    public interface IDbFunction
    {
        DbFunctionType FunctionType { get; }

        int ArgumentsCount { get; }

        string Name { get; }

        object Invoke(object[] args);
    }

    public enum DbFunctionType
    {
        Scalar,
        Aggregate,
        Collation,
    }
}
