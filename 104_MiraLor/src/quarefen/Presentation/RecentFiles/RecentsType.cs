namespace QuareFen.Presentation.RecentFiles
{
    /// <summary>
    /// Which recents the list shows: all of them, the pinned ones, or those of the types this
    /// application opens.
    /// </summary>
    public enum RecentsType
    {
        AllRecents,
        Favorites,
        OfficeSuite
    }
}
