/*
 * Detects the one-off edition by package identity. The constructor builds a UwpPackageIdentifier
 * over a fixed set of two package family names, and Detect returns whatever that identifier
 * reports. To recognise another package, add its family name to this set.
 */
using System.Collections.Generic;
using MiraLor.WindowsStore;

namespace PDFEditorApp.WindowsStore
{
    public class PdfExtraOneOffIdentifier
    {
        private readonly UwpPackageIdentifier pdfExtraOneOffPackageIdentifier;
        
        private readonly HashSet<string> oneOffPackageFamilyNames = new HashSet<string>
        {
            "ExampleVendor.PDFExtra2023_examplepublisher",
            "ExampleVendor.PdfExtraOneOffTest_examplepublisher",
        };
        
        public PdfExtraOneOffIdentifier()
        {
            pdfExtraOneOffPackageIdentifier = new UwpPackageIdentifier(oneOffPackageFamilyNames);
        }

        public bool Detect()
        {
            return pdfExtraOneOffPackageIdentifier.Detect();
        }
    }
}
