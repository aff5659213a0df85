/*
 * Lists the accepted file extensions, which here are only ".pdf".
 */
namespace PDFCommon.Utils
{
    public static class PdfSupportedExtensions
    {
        public static readonly string[] AllSupportedExtensions =
        {
            ".pdf"
        };
    }
}
