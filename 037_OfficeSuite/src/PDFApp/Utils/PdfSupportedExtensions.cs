/*
 * Lists the extensions that the launcher sends to PDF.exe.
 */
namespace PDFApp.Utils
{
    public static class PdfSupportedExtensions
    {
        public static readonly string[] AllSupportedExtensions = new[] { ".pdf" };
    }
}
