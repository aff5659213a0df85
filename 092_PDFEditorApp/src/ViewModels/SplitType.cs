namespace PDFEditorApp.ViewModels
{
    /// <summary>
    /// How the split dialog cuts the document: into pieces of a number of pages, at the ranges the
    /// user types, or at the pages that the top-level bookmarks point to.
    /// </summary>
    public enum SplitType
    {
        NumberOfPages,
        Range,
        TopLevelBookmarks
    }
}
