/*
 * Code-behind for the go-premium wizard dialog. Its constructor only loads the XAML content, so
 * layout and bindings live in the markup.
 */
namespace SynchronizerApp.Upgrade.Views
{
    using System.Windows;
    using Microsoft.Toolkit.Uwp.Notifications;
    using MiraLor.Cloud;
    using MiraLor.Controls.Dialogs;
    using OfficeSuite.Localization;

    /// <summary>
    /// Interaction logic for UwpDriveGoPremiumWizard.xaml
    /// </summary>
    public partial class UwpDriveGoPremiumWizard : WizardDialogBase
    {
        public UwpDriveGoPremiumWizard()
        {
            this.InitializeComponent();
        }
    }
}
