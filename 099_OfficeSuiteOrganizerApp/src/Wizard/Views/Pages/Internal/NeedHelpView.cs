using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages.Internal
{
	/// <summary>
	/// Interaction logic for NeedHelpView.xaml
	/// </summary>
	public partial class NeedHelpView : UserControl
	{
		/// <summary>
		/// Only loads the XAML; the help content comes from the markup.
		/// </summary>
		public NeedHelpView()
		{
			InitializeComponent();
		}
	}
}
