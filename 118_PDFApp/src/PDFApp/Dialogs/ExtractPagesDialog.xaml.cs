/*
 * Window whose code only loads its markup.
 */
namespace PDFApp.Dialogs
{
    public partial class ExtractPagesDialog : MiraLor.ValidatedDialogWindowBase
    {
        public ExtractPagesDialog()
        {
            InitializeComponent();
        }
    }
}
