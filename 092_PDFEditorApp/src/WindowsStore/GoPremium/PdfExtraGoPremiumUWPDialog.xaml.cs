/*
 * Code-behind for a wizard dialog; the constructor only loads its markup-defined layout.
 */
using MiraLor.Controls.Dialogs;
using MiraLor;

namespace PDFEditorApp.WindowsStore.GoPremium
{
    public partial class PdfExtraGoPremiumUWPDialog : WizardDialogBase
    {
        public PdfExtraGoPremiumUWPDialog()
        {
            InitializeComponent();
        }
    }
}
