using MiraLor.Installations;

namespace MiraLor.Utils.Pdf.PdfDetector
{
    /// <summary>
    /// Detects the PDF editor on this machine: its registry entry or any of its packages.
    /// </summary>
    public class PdfEditorIdentifier : IPdfExtraDetector
    {
        private readonly InstallationChecker installationChecker;

        public PdfEditorIdentifier(InstallationChecker installationChecker)
        {
            this.installationChecker = installationChecker;
        }

        public bool Detect()
        {
            return installationChecker.IsAnyPDFExtraInstalled();
        }
    }
}
