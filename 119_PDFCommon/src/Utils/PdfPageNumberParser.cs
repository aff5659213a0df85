/*
 * Converts between page labels and page numbers for the active document, reading the
 * logical-numbering setting and the document through static application state. Most failed lookups
 * fall back to an empty string, a plain number or the unchanged input instead of throwing;
 * GetPhysicalPageNumber is the exception.
 */
using PDF.Controls.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace PDFCommon.Utils
{
    public class PdfPageNumberParser
    {
        public static string ParsePageNumber(string pageNumberText)
        {
            // Without logical page numbers the trimmed text is returned unchanged. Otherwise it is
            // looked up as a label and returned as the index GetPageNumber gives plus one, or as
            // an empty string if the lookup throws.
            var pageParameter = pageNumberText.Trim();
            var useLogicalPageNumbers = PDFApplication.WindowViewModel.PdfFileMenuSettingsViewModel.UseLogicalPageNumbers;
            if (!useLogicalPageNumbers)
            {
                return pageParameter;
            }

            var pages = PDFApplication.ActivePdfDocumentViewModel.Document.Pages;

            try
            {
                int pageNumber = pages.GetPageNumber(pageParameter) + 1;    
                return pageNumber.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        public static int GetPhysicalPageNumber(string pageLabel)
        {
            var pages = PDFApplication.ActivePdfDocumentViewModel.Document.Pages;
            // Unlike ParsePageNumber, this method does not catch a failed label lookup.
            return pages.GetPageNumber(pageLabel) + 1;
        }

        public static string GetLogicalPageNumber(int index)
        {
            PagesCollection pages = PDFApplication.ActivePdfDocumentViewModel.Document.Pages;
            string pageLabel = string.Empty;
            try
            {
                pageLabel = pages.Document.GetPageLabel(index);
            }
            catch
            {
                // When the label cannot be read, the plain number is used, so index 0 yields "1".
                pageLabel = string.Format("{0}", index + 1);
            }
            
            return pageLabel;
        }

        public static List<PageRange> GetNormalizedCustomRanges(List<PageRange> pageRanges)
        {
            List<PageRange> result = pageRanges;
            try
            {
                var pageCount = PDFApplication.ActivePdfDocumentViewModel.Document.Pages.Count;
                // Only upper bounds are clamped: with 10 pages, a range of 8 to 15 becomes 8 to
                // 10, and low values pass through unchanged.
                result = pageRanges.Select<PageRange, PageRange>(range => new PageRange
                {
                    PageFrom = System.Math.Min(range.PageFrom, pageCount),
                    PageTo = System.Math.Min(range.PageTo, pageCount)
                }).ToList();
            }
            catch
            {
                result = pageRanges;
            }

            return result;
        }
    }
}
