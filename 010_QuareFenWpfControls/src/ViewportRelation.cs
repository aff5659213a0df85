namespace QuareFen.Wpf.Controls
{
    /// <summary>
    /// Enumeration expressing the relation between the Viewport and a given TabItem
    /// </summary>
    internal enum ViewportRelation
    {
        /// <summary>
        /// Where a TabItem lies relative to the visible viewport.
        /// </summary>
        InView,
        BeforeViewport,
        AfterViewport
    }
}
