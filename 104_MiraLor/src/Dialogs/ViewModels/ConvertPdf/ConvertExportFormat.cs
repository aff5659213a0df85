namespace MiraLor.Dialogs.ViewModels.ConvertPdf;

/// <summary>
/// Target formats when converting a PDF.
/// </summary>
public enum ConvertExportFormat
{
    /// <summary>
    /// DOCX — editable ConvertDocument → .docx via the office converter path.
    /// </summary>
    Word,

    /// <summary>
    /// XLSX — body text distributed across columns by x-position.
    /// </summary>
    Excel,
}
