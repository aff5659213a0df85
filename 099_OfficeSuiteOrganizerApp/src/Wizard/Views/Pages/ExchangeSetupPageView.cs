/*
 * Code-behind for the Exchange setup wizard page; the constructor only loads the XAML content and
 * adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages
{
	/// <summary>
	/// Interaction logic for ExchangeSetupPageView.xaml
	/// </summary>
	public partial class ExchangeSetupPageView : UserControl
    {
        public ExchangeSetupPageView()
        {
            InitializeComponent();
        }
    }
}
