/*
 * Compile-time application identifiers and secrets for each client: the web app, plus WPF and UWP
 * builds of the synchronizer, OfficeSuite and PdfExtra, with UWP OneOff variants of the last two.
 * These are const, so their values are copied into every assembly that references them at compile
 * time. Changing one therefore means rebuilding those assemblies as well.
 */
namespace MiraLor.BrivoVia.AppInfo
{
    public static class AppInfoConstants
    {
        public const string WEB_ID = "<WEB_APP_ID>";
        public const string WpfSynchronizer_APP_ID = "<WPF_SYNCHRONIZER_APP_ID>";
        public const string UwpSynchronizer_APP_ID = "<UWP_SYNCHRONIZER_APP_ID>";
        public const string WpfOfficeSuite_APP_ID = "<WPF_OFFICESUITE_APP_ID>";
        public const string UwpOfficeSuite_APP_ID = "<UWP_OFFICESUITE_APP_ID>";
        public const string UwpOfficeSuiteOneOff_APP_ID = "<UWP_OFFICESUITE_ONEOFF_APP_ID>";
        public const string WpfPdfExtra_APP_ID = "<WPF_PDFEXTRA_APP_ID>";
        public const string UwpPdfExtra_APP_ID = "<UWP_PDFEXTRA_APP_ID>";
        public const string UwpPdfExtraOneOff_APP_ID = "<UWP_PDFEXTRA_ONEOFF_APP_ID>";
        /// <summary>
        /// Secrets start here, one per _APP_ID above except WEB_ID, which has none; keep each name
        /// matched to its identifier.
        /// </summary>
        public const string WpfPdfExtra_APP_SECRET = "<WPF_PDFEXTRA_APP_SECRET>";
        public const string UwpPdfExtra_APP_SECRET = "<UWP_PDFEXTRA_APP_SECRET>";
        public const string UwpPdfExtraOneOff_APP_SECRET = "<UWP_PDFEXTRA_APP_SECRET>";
        public const string UwpOfficeSuite_APP_SECRET = "<UWP_OFFICESUITE_APP_SECRET>";
        public const string UwpOfficeSuiteOneOff_APP_SECRET = "<UWP_OFFICESUITE_APP_SECRET>";
        public const string WpfOfficeSuite_APP_SECRET = "<WPF_OFFICESUITE_APP_SECRET>";
        public const string WpfSynchronizer_APP_SECRET = "<WPF_SYNCHRONIZER_APP_SECRET>";
        public const string UwpSynchronizer_APP_SECRET = "<UWP_SYNCHRONIZER_APP_SECRET>";
    }
}
