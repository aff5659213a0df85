/*
 * Maps a module, or a file extension, to the name of the program that opens it. The static lookup
 * by module returns null for any module outside its switch. The instance lookup by extension
 * compares case-insensitively against each application's extension list and throws when none
 * matches.
 */
namespace OfficeSuite.ApplicationLauncher.CommandLine
{
    using System;
    using System.Linq;
    using QuareFen.Modules;
    using PDFApp.Utils;
    using Spreadsheet.Utils;
    using PowerPoint.Utils;
    using WordApp.Utils;

    public class OfficeSuiteApplications
    {
        const string DocumentsExe = "Documents.exe";
        const string PDFExe = "PDF.exe";
        const string SheetsExe = "Sheets.exe";
        const string SlidesExe = "Slides.exe";
        const string MailExe = "Mail.exe";

        /// <summary>
        /// The program of a module, or null for a module that has none beside the launcher.
        /// </summary>
        public static string GetExeFileName(Modules module)
        {
            switch (module)
            {
                case Modules.Documents: return DocumentsExe;
                case Modules.Sheets: return SheetsExe;
                case Modules.Slides: return SlidesExe;
                case Modules.Pdf: return PDFExe;
                case Modules.Mail: return MailExe;
                default: return null;
            }
        }

        public string GetExeFileName(string fileExtension)
        {
            // The checks run in a fixed order: PDF, Documents, Sheets, then Slides. An extension
            // listed by more than one application goes to the first that lists it, and ".PDF"
            // matches ".pdf" to give PDF.exe.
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

            // Mail has no extension list here, so no extension ever leads to Mail.exe.
            throw new InvalidOperationException("Unknow file extension");
        }
    }
}
