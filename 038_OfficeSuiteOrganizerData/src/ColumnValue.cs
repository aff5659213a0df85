namespace OfficeSuite.Organizer.Data;

/// <summary>
/// One column of an item and the value it holds or is given.
/// </summary>
public readonly struct ColumnValue<TColumn>(TColumn column, object value)
{
    public TColumn Column { get; } = column;

    public object Value { get; } = value;
}
