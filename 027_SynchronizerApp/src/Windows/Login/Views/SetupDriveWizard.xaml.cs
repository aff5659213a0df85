/*
 * Code-behind for a wizard dialog built on WizardDialogBase; the constructor only loads the
 * dialog's XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using MiraLor.Controls.Dialogs;
using Telerik.Windows.Controls;

namespace SynchronizerApp.Windows.Login.Views
{
    /// <summary>
    /// Interaction logic for SetupDriveWizard.xaml
    /// </summary>
    public partial class SetupDriveWizard : WizardDialogBase
    {
        public SetupDriveWizard() : base()
        {
            InitializeComponent();
        }
    }
}
