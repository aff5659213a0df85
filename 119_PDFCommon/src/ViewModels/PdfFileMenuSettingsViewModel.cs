/*
 * Exposes the PDF file-menu settings through one shared instance for binding. It holds no state of
 * its own, and each property reads and writes straight through to the matching SettingsHelper
 * member.
 */
using PDF;
using PDFCommon.Utils;

namespace PDFCommon.ViewModels
{
    public class PdfFileMenuSettingsViewModel
    {
        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        static private PdfFileMenuSettingsViewModel _instance;

        static public PdfFileMenuSettingsViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PdfFileMenuSettingsViewModel();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Setting this writes directly to SettingsHelper, and the class raises no change
        /// notification.
        /// </summary>
        public bool UseLogicalPageNumbers
        {
            get
            {
                return SettingsHelper.UseLogicalPageNumbers;
            }
            set
            {
                SettingsHelper.UseLogicalPageNumbers = value;
            }
        }

        /// <summary>
        /// Which time signatures are validated against is stored as a SignatureValidationTime value
        /// in SettingsHelper.
        /// </summary>
        public SignatureValidationTime SignaturesValidationTime
        {
            get
            {
                return SettingsHelper.SignaturesValidationTime;
            }
            set
            {
                SettingsHelper.SignaturesValidationTime = value;
            }
        }

        public bool VerifySignaturesOnDocumentOpen
        {
            get
            {
                return SettingsHelper.VerifySignaturesOnDocumentOpen;
            }
            set
            {
                SettingsHelper.VerifySignaturesOnDocumentOpen = value;
            }
        }

        /// <summary>
        /// Like the other properties, this reads the current SettingsHelper value on every get.
        /// </summary>
        public bool PerformRevocationChecks
        {
            get
            {
                return SettingsHelper.PerformRevocationChecks;
            }
            set
            {
                SettingsHelper.PerformRevocationChecks = value;
            }
        }
    }
}
