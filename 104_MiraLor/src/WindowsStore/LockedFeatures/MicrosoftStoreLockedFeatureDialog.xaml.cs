/*
 * Code-behind for a wizard dialog window; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using MiraLor.Controls.Dialogs;
using MiraLor.LockedFeatures;

namespace MiraLor.WindowsStore.LockedFeatures;

/// <summary>
/// Interaction logic for MicrosoftStoreLockedFeatureDialog.xaml
/// </summary>
public partial class MicrosoftStoreLockedFeatureDialog : WizardDialogBase
{
    public MicrosoftStoreLockedFeatureDialog()
    {
        InitializeComponent();
    }
}
