/*
 * Maps a file extension, dot included, to the module that opens it, by looking it up without
 * regard to case in the four extension arrays owned by the PDF, documents, sheets and slides
 * projects. GetModuleByExtension returns the first list that matches. IsSupportedExtension only
 * asks whether any list holds the extension, so any extension it accepts never makes
 * GetModuleByExtension throw.
 */
using System;
using System.Linq;
using QuareFen.Modules;
using PDFCommon.Utils;
using PowerPoint.Utils;
using Spreadsheet.Utils;
using WordApp.Utils;

namespace ApplcationsExtensions
{
    public class OfficeSuiteApplications
    {

        /// <summary>
        /// Expects the extension with its dot, e.g. ".DOCX" gives Documents. PDF must be tested
        /// first, since ".pdf" is also in the word and sheet lists. Throws
        /// InvalidOperationException for anything unlisted, including an empty string.
        /// </summary>
        public static Modules GetModuleByExtension(string fileExtension)
        {
            if (PdfSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
            {
                return Modules.Pdf;
            }

            // Apart from ".pdf", the documents, sheets and slides lists share no entry, so the
            // order of the remaining checks does not change the result.
            if (DocumentsSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
            {
                return Modules.Documents;
            }

            if (SheetsSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
            {
                return Modules.Sheets;
            }

            if (SlidesSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
            {
                return Modules.Slides;
            }

            // A null argument matches no entry and also ends here.
            throw new InvalidOperationException("Unknow file extension");
        }

        /// <summary>
        /// Returns true when any of the four lists holds the extension. Input without its dot, such
        /// as "docx", gives false, as does null or an empty string. The check order differs from
        /// GetModuleByExtension, which only changes which branch runs, not the result.
        /// </summary>
        public static bool IsSupportedExtension(string fileExtension)
        {
            var isSupported = false;
            
            if (DocumentsSupportedExtensions.AllSupportedExtensions.Contains(fileExtension,StringComparer.OrdinalIgnoreCase))
            {
                isSupported = true;
            }
            else if (PdfSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
            {
                isSupported = true;
            }
            else if (SheetsSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
            {
                isSupported = true;
            }
            else if (SlidesSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
            {
                isSupported = true;
            }

            return isSupported;
        }

        //For pdf purposes
        public static bool IsSupportedPdfExtraExtension(string fileExtension)
        {
            // Same test as the first step of GetModuleByExtension, so true here means that method
            // returns Pdf.
            return PdfSupportedExtensions.AllSupportedExtensions.Contains(fileExtension, StringComparer.OrdinalIgnoreCase);
        }

    }
}
