namespace QuareFen.Modules;

/// <summary>
/// Members number 0 to 8 in order; reordering renumbers them.
/// </summary>
public enum Modules
{
    /// <summary>
    /// As 0, this is also default(Modules).
    /// </summary>
    Documents,
    Sheets,
    Slides,
    Pdf,
    PdfExtra,
    Mail,
    Drive,
    Ocr,
    Formulog
}
