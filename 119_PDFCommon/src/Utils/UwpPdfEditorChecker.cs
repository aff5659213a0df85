/*
 * Checks once, at construction, whether any package returned by PackageManager has one fixed
 * family name.
 */
using Windows.ApplicationModel;
using Windows.Management.Deployment;
using System.Linq;

namespace PDFCommon.Utils
{
    public class UwpPdfEditorChecker
    {
        public UwpPdfEditorChecker()
        {
            PackageManager packageManager = new PackageManager();
            IsPDFExtraInstalled = packageManager.FindPackagesForUser("")
                .Any(p => p.Id.FamilyName.Equals("QuareFen.PDFExtra-EditViewFillSignConvertPDFs_8m57vzdwnbybp"));
        }

        /// <summary>
        /// Set only in the constructor, so later installs or removals are not reflected.
        /// </summary>
        public bool IsPDFExtraInstalled { get; }
    }
}
