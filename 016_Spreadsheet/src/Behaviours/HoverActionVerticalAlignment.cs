namespace Spreadsheet.Behaviours
{
    /// <summary>
    /// Where TreeViewHoverActionBehavior places the hover action beside an item: centred on its header (the
    /// default), or on the top or bottom edge of the item.
    /// </summary>
    public enum HoverActionVerticalAlignment
    {
        CenterOnHeader,
        Top,
        Bottom
    }
}
