/*
 * Code-behind for the wizard's main view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views
{
    public partial class AccountWizardMainView : UserControl
    {
        public AccountWizardMainView()
        {
            InitializeComponent();
        }
    }
}
