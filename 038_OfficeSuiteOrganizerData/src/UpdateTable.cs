/*
 * Immutable description of a single row change raised by the write connection's Update event:
 * database, table, kind of change and affected row id.
 */
namespace OfficeSuite.Organizer.Data;

public readonly struct UpdateTable
{
    public UpdateTable(string database, string table, UpdateEventType @event, long rowId)
    {
        this.Database = database;
        this.Table = table;
        this.Event = @event;
        this.RowId = rowId;
    }

    public readonly string Database;
    public readonly string Table;
    public readonly UpdateEventType Event;
    public readonly long RowId;
}
