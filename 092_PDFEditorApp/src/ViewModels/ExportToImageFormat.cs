namespace PDFEditorApp.ViewModels
{
    /// <summary>
    /// The image formats that the export-to-image dialog writes; the lower-case name is the file extension.
    /// </summary>
    public enum ExportToImageFormat
    {
        JPEG,
        PNG
    }
}
