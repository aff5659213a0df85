/*
 * Code-behind for the account wizard's main user control; it only loads its XAML-defined content,
 * so its behavior comes from markup and bindings.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.App.Wizard.ViewModels;

namespace OfficeSuite.Organizer.App.Wizard.Views
{
    /// <summary>
    /// Interaction logic for AccountWizardMainView.xaml
    /// </summary>
    public partial class AccountWizardMainView : UserControl
    {
        public AccountWizardMainView()
        {
            InitializeComponent();
        }
    }
}
