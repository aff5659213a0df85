/*
 * Code-behind for a user control that does nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages.Internal
{
    public partial class WizardHeaderLogoView : UserControl
    {
        public WizardHeaderLogoView()
        {
            InitializeComponent();
        }
    }
}
