/*
 * Code-behind for the automatic setup wizard page; the constructor only loads the XAML content and
 * adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages
{
	/// <summary>
	/// Interaction logic for AutomaticSetupPageView.xaml
	/// </summary>
	public partial class AutomaticSetupPageView : UserControl
    {
        public AutomaticSetupPageView()
        {
            InitializeComponent();
        }
    }
}
