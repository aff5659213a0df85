/*
 * Code-behind for the multiple-plans wizard window; it only loads its XAML on top of
 * WizardDialogBase.
 */
using MiraLor.Controls.Dialogs;

namespace PDFEditorApp.Dialogs.MultiplePlans
{
    public partial class PdfExtraMultiplePlansDialog : WizardDialogBase
    {
        public PdfExtraMultiplePlansDialog()
        {
            InitializeComponent();
        }
    }
}
