namespace PowerPoint
{
    /// <summary>
    /// Goes to the slide that a followed hyperlink names (IViewModelHyperlink.HandleHyperlink): the slide show or the
    /// editor shows it.
    /// </summary>
    public delegate void HyperlinkHandler(int slideIndex);
}
