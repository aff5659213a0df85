/*
 * View model for the introduction dialog that ShowDialogForNewUsers opens; it differs from its
 * base only in the referrer string it passes to the downloader.
 */
using MiraLor.Controls.FileMenuWindow.Banners;

namespace PDFViewerApp.Dialogs.PDFEditorIntroduction
{
    internal class FreeUsersViewModel : IntroductionViewModel
    {
        internal FreeUsersViewModel(PdfEditorManager editorManager, PdfExtraDownloader pdfExtraDownloader, bool isLoggedIn, string clickedBy) : base(editorManager, pdfExtraDownloader, isLoggedIn, clickedBy)
        {

        }

        internal override string GetReferrer()
        {
            return "PDF_Reader_GeneralDialogue";
        }
    }
}
