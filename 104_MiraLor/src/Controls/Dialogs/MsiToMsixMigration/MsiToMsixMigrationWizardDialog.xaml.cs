/*
 * Code-behind for the migration wizard window; the constructor only loads the XAML layout, and the
 * rest comes from WizardDialogBase.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.MsiToMsixMigration
{
    /// <summary>
    /// Interaction logic for MsiToMsixMigrationWizardDialog.xaml
    /// </summary>
    public partial class MsiToMsixMigrationWizardDialog : WizardDialogBase
    {
        public MsiToMsixMigrationWizardDialog()
        {
            InitializeComponent();
        }
    }
}
