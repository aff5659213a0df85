namespace Spreadsheet.Views
{
    /// <summary>
    /// Where an object anchored to a range of the sheet stands against it (IGridAnchoredObject.Side).
    /// </summary>
    public enum AnchorSide
    {
        Default,
        BottomCenter,
        OutsideLeftOrRight
    }
}
