namespace QuareFen.Wpf.Windows
{
    /// <summary>
    /// What a program knows of being shown as a tab inside another program's window: whether this
    /// process was started as such an embedded tab (set once at start-up, from the command line).
    /// </summary>
    public static class EmbeddedTabContent
    {
        public static bool IsEmbeddedTabLaunch { get; set; }
    }
}
