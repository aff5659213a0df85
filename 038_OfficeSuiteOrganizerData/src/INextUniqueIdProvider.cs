/*
 * Hands out the next unique id for a schema, within a data context and an execution context.
 */
namespace OfficeSuite.Organizer.Data;

public interface INextUniqueIdProvider
{
	ulong GetNextUniqueId(DataContext currentDataContext, string schemaName, IExecutionContext executionContext);
}
