/*
 * Window whose code only loads its markup.
 */
namespace PDFApp.Dialogs
{
    public partial class RotatePagesDialog : MiraLor.DialogWindowBase
    {
        public RotatePagesDialog()
        {
            InitializeComponent();
        }
    }
}
