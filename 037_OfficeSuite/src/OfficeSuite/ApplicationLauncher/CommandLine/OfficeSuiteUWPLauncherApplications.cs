/*
 * Maps file extensions, executable names and modules to the launcher's executables and display
 * names. Its members are declared with new, so they hide the static members of
 * OfficeSuiteApplications only when called through this type. Extensions are tested against the
 * PDF, Documents, Sheets and Slides lists in that order. An extension that appears in more than
 * one list resolves to the first list that contains it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Modules;
using PDFCommon.Utils;
using WordApp.Utils;
using Spreadsheet.Utils;
using PowerPoint.Utils;

namespace OfficeSuite.ApplicationLauncher.CommandLine
{
    public class OfficeSuiteUWPLauncherApplications : OfficeSuiteApplications
    {
        /// <summary>
        /// Uses the default HashSet&lt;string&gt; comparer, which is ordinal and case-sensitive, so
        /// "pdf.exe" is not accepted.
        /// </summary>
        private static HashSet<string> supportedApplications = new HashSet<string>()
        {
            "Documents.exe",
            "PDF.exe",
            "Sheets.exe",
            "Slides.exe",
            "Mail.exe"
        };

        private const string DocumentsApplicationName = "OfficeSuite Documents";
        private const string PDFApplicationName = "OfficeSuite PDF";
        private const string SheetsApplicationName = "OfficeSuite Sheets";
        private const string SlidesApplicationName = "OfficeSuite Slides";
        private const string MailApplicationName = "OfficeSuite Mail";
        private const string DriveApplicationName = "TelreZo";

        /// <summary>
        /// Extension matching ignores case, so ".PDF" and ".pdf" give the same result. No extension
        /// maps to Mail.exe, even though the supported set lists it.
        /// </summary>
        public new static string GetExeFileName(string fileExtension)
        {
            if (PdfSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
                return "PDF.exe";

            if (DocumentsSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
                return "Documents.exe";

            if (SheetsSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
                return "Sheets.exe";

            if (SlidesSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
                return "Slides.exe";

            throw new InvalidOperationException("Unknow file extension");
        }
        public new static bool SupportsApplication(string executableName)
        {
            // A null name becomes a null lookup, which returns false rather than throwing.
            return supportedApplications.Contains(executableName?.Trim());
        }

        /// <summary>
        /// Drive has a display name here but no executable in the supported set.
        /// </summary>
        public new static string GetModuleName(Modules module)
        {
            switch (module)
            {
                case Modules.Documents: return DocumentsApplicationName;
                case Modules.Sheets: return SheetsApplicationName;
                case Modules.Slides: return SlidesApplicationName;
                case Modules.Pdf: return PDFApplicationName;
                case Modules.Mail: return MailApplicationName;
                case Modules.Drive: return DriveApplicationName;
                default: throw new InvalidOperationException("Unsuported module type.");
            }
        }
    }
}
