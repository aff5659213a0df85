/*
 * Lists the supported file extensions, a single entry: ".pdf".
 */
namespace PDFApp.Utils
{
    public static class PdfSupportedExtensions
    {
        public static readonly string[] AllSupportedExtensions = new string[]
        {
            ".pdf"
        };
    }
}
