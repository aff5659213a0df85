namespace QuareFen.Wpf.Display
{
    /// <summary>
    /// How dragged cells would land, as the drag's border shows it: over a range of cells, or inserted between columns
    /// (Vertical) or rows (Horizontal).
    /// </summary>
    public enum DraggingType
    {
        None,
        Range,
        Vertical,
        Horizontal
    }
}
