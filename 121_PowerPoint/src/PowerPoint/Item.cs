namespace PowerPoint
{
    /// <summary>
    /// A slide that a jump hyperlink may go to (IViewModelHyperlink.Jumps): its name, the id that the link keeps while
    /// the slides move, and its index when the list was made.
    /// </summary>
    public sealed class Item
    {
        public Item(string name, int slideId, int slideIndex)
        {
            Name = name;
            SlideId = slideId;
            SlideIndex = slideIndex;
        }

        public string Name { get; }

        public int SlideId { get; }

        public int SlideIndex { get; }

        public override string ToString() => Name;
    }
}
