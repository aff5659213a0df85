/*
 * On each Loaded event, puts keyboard focus in the password box of the embedded user name and
 * password control, so the user can type the password right away.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Views.AccountSetup
{
	/// <summary>
	/// Interaction logic for AccountCalendarPasswordView.xaml
	/// </summary>
	public partial class AccountCalendarPasswordView : UserControl
	{
        #region Constractor

		public AccountCalendarPasswordView()
		{
			InitializeComponent();

		    Loaded += (sender, args) => 
                Keyboard.Focus(UserNameAndPasswordControl.PasswordBox);
		}

	    #endregion
	}
}
