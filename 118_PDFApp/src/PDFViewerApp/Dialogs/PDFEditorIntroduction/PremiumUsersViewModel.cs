/*
 * View model for the premium version of the introduction dialog. Besides the shared
 * open-or-download command, it offers a contact-support command, and it reports its own referrer
 * for downloads.
 */
using System.Windows;
using System.Windows.Input;
using MiraLor;
using MiraLor.Controls.FileMenuWindow.Banners;
using MiraLor.ResourceManagement;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using PDFCommon;

namespace PDFViewerApp.Dialogs.PDFEditorIntroduction
{
    internal class PremiumUsersViewModel : IntroductionViewModel
    {
        internal PremiumUsersViewModel(PdfEditorManager editorManager, PdfExtraDownloader pdfExtraDownloader, string clickedBy, bool isLoggedIn) : base(editorManager, pdfExtraDownloader, isLoggedIn, clickedBy)
        {
            ContactSupportCommand = new DelegateCommand(ContactSupport);
        }

        public ICommand ContactSupportCommand { get; }

        private void ContactSupport()
        {
            // Invokes the shared contact-support routed command with the main window as the
            // target, so the behaviour is whatever that window handles for the command.
            MiraLor.ResourceManagement.OfficeCommandsBase.ContactSupport.Execute(null, (IInputElement)PDFApplication.MainWindow);
        }

        internal override string GetReferrer()
        {
            return "PDF_Reader_PremiumDialogue";
        }
    }
}
