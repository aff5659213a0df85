/*
 * Names a database by its file and its schema, which a connection uses to open or attach it.
 */
namespace OfficeSuite.Organizer.Data;

public interface IDataSource
{
	string FileName { get; }

	string SchemaName { get; }
}
