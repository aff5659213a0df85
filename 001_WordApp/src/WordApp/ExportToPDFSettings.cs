/*
 * Bundles the chosen page ranges and the print-markups flag into one object passed to PDF export.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace WordApp
{
    public class ExportToPDFSettings
    {
        public List<PageRange> PageRanges;
        public bool PrintMarkups;
        public ExportToPDFSettings(List<PageRange> pageRanges, bool printMarkups)
        {
            PageRanges = pageRanges;
            PrintMarkups = printMarkups;
        }
    }
}
