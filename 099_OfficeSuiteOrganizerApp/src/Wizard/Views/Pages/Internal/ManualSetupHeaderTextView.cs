/*
 * Code-behind for the manual setup header text control; the constructor only loads the XAML
 * content, with no extra logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages.Internal
{
	/// <summary>
	/// Interaction logic for ManualSetupHeaderTextView.xaml
	/// </summary>
	public partial class ManualSetupHeaderTextView : UserControl
	{
		public ManualSetupHeaderTextView()
		{
			InitializeComponent();
		}
	}
}
