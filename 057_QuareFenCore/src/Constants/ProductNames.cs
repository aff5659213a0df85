/*
 * Holds product name strings as compile-time constants for use elsewhere.
 */
namespace QuareFen.Core.Constants;

public class ProductNames
{
    public const string OfficeSuite = "OfficeSuite";
    public const string PdfExtra = "PDFExtra";
    public const string TelreZo = "TelreZo";
}
