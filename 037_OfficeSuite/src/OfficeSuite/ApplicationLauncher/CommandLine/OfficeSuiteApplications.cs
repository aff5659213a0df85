namespace OfficeSuite.ApplicationLauncher.CommandLine
{
    using System;
    using System.Linq;
    using PDFApp.Utils;
    using Spreadsheet.Utils;
    using PowerPoint.Utils;
    using WordApp.Utils;

    public class OfficeSuiteApplications
    {
        string DocumentsExe = "Documents.exe";
        string PDFExe = "PDF.exe";
        string SheetsExe = "Sheets.exe";
        string SlidesExe = "Slides.exe";

        /// <summary>
        /// Returns the program that opens files with the given extension, e.g. ".PDF" gives
        /// "PDF.exe". The lists are checked in a fixed order, so if an extension is in more than
        /// one list, the earlier list wins. Matching ignores case, and the extension must carry its
        /// leading dot.
        /// </summary>
        public string GetExeFileName(string fileExtension)
        {
            if (PdfSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
            {
                return PDFExe;
            }

            if (DocumentsSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
            {
                return DocumentsExe;
            }

            if (SheetsSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
            {
                return SheetsExe;
            }

            if (SlidesSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
            {
                return SlidesExe;
            }

            // Extensions that no list contains end here, so callers get an exception rather than a
            // default program.
            throw new InvalidOperationException("Unknow file extension");
        }
    }
}
