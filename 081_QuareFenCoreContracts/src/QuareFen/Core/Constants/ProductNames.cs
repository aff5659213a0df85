/*
 * Holds three product-name string constants, each fixed at compile time.
 */
namespace QuareFen.Core.Constants
{
    public class ProductNames
    {
        public const string OfficeSuite = "OfficeSuite";

        public const string PdfExtra = "PDFExtra";

        public const string TelreZo = "TelreZo";
    }
}
