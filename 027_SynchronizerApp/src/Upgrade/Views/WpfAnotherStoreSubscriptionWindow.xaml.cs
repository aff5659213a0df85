/*
 * Code-behind for a wizard dialog window. Its constructor only loads the XAML layout.
 */
using MiraLor.Controls.Dialogs;

namespace SynchronizerApp.Upgrade.Views
{
    public partial class WpfAnotherStoreSubscriptionWindow : WizardDialogBase
    {
        public WpfAnotherStoreSubscriptionWindow()
        {
            InitializeComponent();
        }
    }
}
