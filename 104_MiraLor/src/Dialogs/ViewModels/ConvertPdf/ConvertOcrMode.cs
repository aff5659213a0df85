namespace MiraLor.Dialogs.ViewModels.ConvertPdf;

/// <summary>
/// When OCR runs during a PDF conversion.
/// </summary>
public enum ConvertOcrMode
{
    /// <summary>
    /// Run OCR only when a page's extracted text is below a configured threshold.
    /// </summary>
    Auto,

    /// <summary>
    /// Always run the OCR engine, even on pages with existing text layers.
    /// </summary>
    Force,

    /// <summary>
    /// Skip OCR entirely. Scanned pages will contribute no text to the export.
    /// </summary>
    Never,
}
