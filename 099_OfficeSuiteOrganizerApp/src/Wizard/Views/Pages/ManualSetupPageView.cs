/*
 * Manual setup page code-behind; it loads its XAML and moves keyboard focus to the incoming server
 * address field when shown.
 */
using OfficeSuite.Organizer.App.Wizard.Views.Pages.Internal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages
{
	/// <summary>
	/// Interaction logic for ManualSetupPageView.xaml
	/// </summary>
	public partial class ManualSetupPageView : UserControl
    {
        public ManualSetupPageView()
        {
            InitializeComponent();

            // Waits for Loaded because Keyboard.Focus needs the text box to be in a live visual
            // tree.
            Loaded += (sender, args) =>
            {
                Keyboard.Focus(IncomingConnectionView.IncomingServerAddressTextBox);
            };
        }
    }
}
