using QuareFen;

namespace PDFCommon.Utils
{
    /// <summary>
    /// Lists the one extension treated as PDF; ".pdf" also appears in the document and sheet lists.
    /// </summary>
    public static class PdfSupportedExtensions
    {
        /// <summary>
        /// Supported Pdf Extensions.
        /// </summary>
        public static readonly string[] AllSupportedExtensions = { ".pdf" };
    }
}
