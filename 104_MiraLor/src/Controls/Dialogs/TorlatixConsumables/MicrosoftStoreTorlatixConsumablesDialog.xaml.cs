/*
 * Code-behind for the Microsoft Store Torlatix consumables wizard dialog; the constructor only
 * loads its XAML layout.
 */
using System.Windows;

namespace MiraLor.Controls.Dialogs.TorlatixConsumables
{
    /// <summary>
    /// Interaction logic for MicrosoftStoreTorlatixConsumablesDialog.xaml
    /// </summary>
    public partial class MicrosoftStoreTorlatixConsumablesDialog : WizardDialogBase
    {
        public MicrosoftStoreTorlatixConsumablesDialog()
        {
            InitializeComponent();
        }
    }
}
