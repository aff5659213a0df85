/*
 * Code-behind for a wizard dialog that only loads its markup.
 */
namespace MiraLor.Controls.Dialogs;

public partial class ActivateWithKeyDialog : WizardDialogBase
{
    public ActivateWithKeyDialog()
    {
        InitializeComponent();
    }
}
