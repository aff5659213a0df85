namespace PDFEditorApp.WIAScanners
{
    /// <summary>
    /// The page that scanned pages go before or after: the current, the first or the last page, or the page whose
    /// number is given.
    /// </summary>
    public enum Pages
    {
        Current,
        First,
        Last,
        Page
    }
}
