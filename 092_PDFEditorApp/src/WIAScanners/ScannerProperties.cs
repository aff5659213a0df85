namespace PDFEditorApp.WIAScanners
{
    /// <summary>
    /// Members are not in numeric order; each value is fixed and must not be renumbered.
    /// </summary>
    enum ScannerProperties
    {
        Brightness = 6154, // Brightness
        Contrast = 6155, // Contrast
        HorizontalResolution = 6147, // Horizontal resolution
        VerticalResolution = 6148, // Vertical resolution
        DataType = 4103, // Data type
    }
}
