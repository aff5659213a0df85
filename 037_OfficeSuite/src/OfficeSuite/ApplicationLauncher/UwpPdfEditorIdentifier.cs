/*
 * Checks whether the running package's family name matches a fixed name and caches the answer
 * after the first call. Package.Current throws when the process has no package identity.
 */
using Windows.ApplicationModel;

namespace OfficeSuite.ApplicationLauncher
{
    internal class UwpPdfEditorIdentifier
    {
        const string PdfExtraPackageFamilyName = "QuareFen.PDFExtra-EditViewFillSignConvertPDFs_8m57vzdwnbybp";

        /// <summary>
        /// Null until the first Detect call, so the package lookup runs only once.
        /// </summary>
        bool? isPdfExtraDetected;

        public bool Detect()
        {
            if (isPdfExtraDetected == null)
            {
                var packageFamilyName = Package.Current.Id.FamilyName;

                isPdfExtraDetected = (packageFamilyName == PdfExtraPackageFamilyName);
            }

            return isPdfExtraDetected.Value;
        }
    }
}
