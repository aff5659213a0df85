namespace QuareFen.Wpf.Controls
{
    /// <summary>
    /// Enumeration for the scrool mode of the TabControl.
    /// Default scrool mode is pixel scrolling.
    /// But if there are large tabs(with lots of content), performance tunning achieved
    /// by using Item scrolling.
    /// </summary>
    public enum TabControlScrollMode
    {
        /// <summary>
        /// Pixel is the default; Item trades smoothness for speed with large tabs.
        /// </summary>
        Pixel,
        Item,
        Viewport
    }
}
