/*
 * Runs data commands in a read or a read-write context; Blob calls the reader overload with
 * KeyInfo and with null index mappings.
 */
using System.Collections.Generic;
using System.Data;

namespace OfficeSuite.Organizer.Data;

public interface IExecutionContext
{
	ExecutionContextType Type { get; }

	void ExecuteNonQuery(DataCommand command);

	IDataReader ExecuteReader(DataCommand command);

	IDataReader ExecuteReader(DataCommand command, CommandBehavior commandBehavior, IReadOnlyList<int> indexMappings);

	object ExecuteScalar(DataCommand command);
}
