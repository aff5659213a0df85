/*
 * Turns typed page labels into 1-based physical page numbers for the active document, and caps
 * page ranges at its page count. Every method reads App.ActivePdfDocumentViewModel.
 */
using PDF.Controls.Collections;
using PDF.Controls.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace PDFApp.Utils
{
    class PdfPageNumberParser
    {
        public static string ParsePageNumber(string pageNumberText)
        {
            var parsedNumber = pageNumberText.Trim();

            // With logical numbering off, the trimmed text is returned as typed.
            if(!App.ActivePdfDocumentViewModel.PdfFileMenuSettingsViewModel.UseLogicalPageNumbers)
            {
                return parsedNumber;
            }

            var pages = App.ActivePdfDocumentViewModel.Document.Pages;
            try
            {
                // GetPageNumber yields a zero-based index, so index 2 becomes "3". Any failure,
                // such as an unknown label, yields an empty string.
                var pageNumber = pages.GetPageNumber(parsedNumber)+1;
                return pageNumber.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        public static int GetPhysicalPageNumber(string pageLabel)
        {
            // Unlike ParsePageNumber, nothing is caught here, so a bad label throws to the caller.
            return App.ActivePdfDocumentViewModel.Document.Pages.GetPageNumber(pageLabel) + 1;
        }

        public static List<PageRange> GetNormalizedCustomRanges(List<PageRange> pageRanges)
        {
            var ranges = pageRanges;
            try
            {
                var pagesCount = App.ActivePdfDocumentViewModel.Document.Pages.Count;
                // Only the upper bound is capped: in a 10-page document, 12–15 becomes 10–10. If
                // this fails, the input list comes back unchanged.
                ranges = pageRanges.Select(range =>
                    new PageRange
                    {
                        PageFrom = Math.Min(range.PageFrom, pagesCount),
                        PageTo = Math.Min(range.PageTo, pagesCount)
                    }).ToList();
            }
            catch
            {
                ranges = pageRanges;
            }

            return ranges;
        }
    }
}
