/*
 * Holds a file name and a schema name, set once at construction and read-only afterwards.
 */
namespace OfficeSuite.Organizer.Data;

public class DataSource(string fileName, string schemaName) : IDataSource
{
    public string FileName { get; } = fileName;

    public string SchemaName { get; } = schemaName;
}
