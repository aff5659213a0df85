namespace OfficeSuite.Organizer.Wpf.Core;

/// <summary>
/// A list column's stored layout, the form in which IGridViewSettings keeps it as JSON.
/// </summary>
public class GridViewColumnDefinition : IGridViewColumnDefinition
{
    public int Index { get; set; }

    public double Width { get; set; }

    public string Name { get; set; }
}
