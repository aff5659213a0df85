namespace MiraLor.Dialogs.ViewModels.ConvertPdf;

/// <summary>
/// How PDF rectangular annotations are converted.
/// </summary>
public enum PdfAnnotationsMode
{
    /// <summary>
    /// All PDF rectangular annotations become TextBox shapes (default).
    /// </summary>
    TextBox,

    /// <summary>
    /// All PDF rectangular annotations become Comment shapes.
    /// </summary>
    Comment,

    /// <summary>
    /// Annotations are not converted at all.
    /// </summary>
    None,
}
