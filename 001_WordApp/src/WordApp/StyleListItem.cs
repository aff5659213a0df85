namespace WordApp
{
    /// <summary>
    /// One style in the Home tab's styles gallery: the gallery's items, of which the tab compares the one a press
    /// selects with the one selected before.
    /// </summary>
    public class StyleListItem
    {
    }
}
