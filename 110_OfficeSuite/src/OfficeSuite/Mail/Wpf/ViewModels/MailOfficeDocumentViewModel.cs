/*
 * Fits the shared office document view model to mail with minimal behavior. It reports support for
 * New but not for PDF export, and offers bmp and jpg files in both the open and save dialogs.
 * Creating a new document and closing do nothing.
 */
using MiraLor;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    internal class MailOfficeDocumentViewModel : OfficeDocumentViewModel
    {
        public override bool SupportsNew
        {
            get
            {
                return true;
            }
        }

        protected override void Close()
        {
            
        }

        protected override string FileOpenExtensions()
        {
            // Uses the common file dialog filter form: a description, a bar, then patterns
            // separated by semicolons.
            return "Image Files (*.bmp, *.jpg)|*.bmp;*.jpg";
        }

        protected override string FileSaveExtensions()
        {
            return "Image Files (*.bmp, *.jpg)|*.bmp;*.jpg";
        }

        protected override Task New(string tempFolder)
        {
            // Completes at once without creating anything, whatever temp folder is given.
            return Task.CompletedTask;
        }

        protected override Task<string> OpenAsync(string filepath, string tempDir)
        {
            return null;
        }

        protected override Task RecoverAsync(string filepath, string tempDir)
        {
            return null;
        }

        protected override Task<string> SaveAsAsync(string filepath, string fileType)
        {
            return null;
        }

        public override FileMenuDocumentProperties GetDocumentProperties()
        {
            return new FileMenuDocumentProperties();
        }

        public override bool SupportsExportToPDF
        {
            get
            {
                return false;
            }
        }

        protected override string DriveRecentFilesApplicationName
        {
            get
            {
                // An empty application name is reported for recent drive files.
                return string.Empty;
            }
        }
    }
}
