namespace PowerPoint
{
    /// <summary>
    /// A hyperlink as the insert hyperlink dialog fills it in for IViewModelSlide.InsertHyperlink: its kind (0 a web
    /// address, 1 an e-mail, 2 a slide of the presentation, 3 a special jump, as IViewModelHyperlink.HyperlinkType tells
    /// them), the text shown, and what it goes to.
    /// </summary>
    public class ViewModelHyperlink
    {
        public int HyperlinkType { get; set; }

        public string DisplayText { get; set; }

        public string WebAddress { get; set; }

        public string EmailAddress { get; set; }

        public string Subject { get; set; }

        /// <summary>The slide of a jump (one of IViewModelHyperlink.Jumps).</summary>
        public Item Jump { get; set; }

        /// <summary>The special jump's location (first, last, next or previous slide, as the engine numbers them).</summary>
        public int SpecialLocation { get; set; }
    }
}
