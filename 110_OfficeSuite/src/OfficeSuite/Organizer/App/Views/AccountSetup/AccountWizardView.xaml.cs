using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.AccountSetup
{
	/// <summary>
	/// Interaction logic for AccountWizardView.xaml
	/// </summary>
	public partial class AccountWizardView : UserControl
	{
		#region Constructor

		/// <summary>
		/// No logic of its own; content comes from the XAML.
		/// </summary>
		public AccountWizardView()
		{
			InitializeComponent();
		}

		#endregion
	}
}
