namespace WordApp
{
    /// <summary>
    /// One style in the Home tab's styles gallery: the gallery's items, of which the tab compares the one a press
    /// selects with the one selected before; the editor applies a style by its name.
    /// </summary>
    public class StyleListItem
    {
        public StyleListItem(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
