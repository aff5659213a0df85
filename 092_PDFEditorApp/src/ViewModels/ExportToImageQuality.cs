namespace PDFEditorApp.ViewModels
{
    /// <summary>
    /// The export-to-image quality; its value is the resolution in dots per inch. Low renders a page
    /// at its own size in points (72 to the inch), one pixel a point.
    /// </summary>
    public enum ExportToImageQuality
    {
        Low = 72
    }
}
