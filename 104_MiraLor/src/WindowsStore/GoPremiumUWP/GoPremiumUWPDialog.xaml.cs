using MiraLor.Controls.Dialogs;

namespace MiraLor.WindowsStore.GoPremiumUWP
{
    /// <summary>
    /// Wizard window of the store's go-premium flow; its steps come from
    /// MicrosoftStoreGoPremiumWizardViewModel.
    /// </summary>
    public partial class GoPremiumUWPDialog : WizardDialogBase
    {
        public GoPremiumUWPDialog()
        {
            InitializeComponent();
        }
    }
}
