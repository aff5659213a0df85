/*
 * Code-behind for the subscription-expired wizard dialog; the constructor only loads the
 * markup-defined layout.
 */
using MiraLor.Controls.Dialogs;
using MiraLor;

namespace PDFEditorApp.WindowsStore.SubscriptionExpired
{
    public partial class UwpPdfExtraSubscriptionExpiredDialog : WizardDialogBase
    {
        public UwpPdfExtraSubscriptionExpiredDialog()
        {
            InitializeComponent();
        }
    }
}
