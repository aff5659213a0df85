/*
 * Code-behind for the Torlatix consumables wizard dialog; the constructor only loads its XAML
 * layout through InitializeComponent.
 */
using System.Windows;

namespace MiraLor.Controls.Dialogs.TorlatixConsumables
{
    /// <summary>
    /// Interaction logic for TorlatixConsumablesDialog.xaml
    /// </summary>
    public partial class TorlatixConsumablesDialog : WizardDialogBase
    {
        public TorlatixConsumablesDialog()
        {
            InitializeComponent();
        }
    }
}
