/*
 * Each time the view is loaded, keyboard focus goes to the password box inside its user name and
 * password control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Views.AccountSetup
{
	/// <summary>
	/// Interaction logic for AccountStandardView.xaml
	/// </summary>
	public partial class AccountStandardView : UserControl
	{
        #region Constructor

        public AccountStandardView()
		{
			InitializeComponent();

		    Loaded += (sender, args) =>
		    {
		        Keyboard.Focus(UserNameAndPasswordControl.PasswordBox);
		    };
		}

	    #endregion
	}
}
