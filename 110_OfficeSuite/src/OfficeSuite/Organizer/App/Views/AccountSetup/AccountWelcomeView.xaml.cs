/*
 * On load, first makes this control the focused element in its focus scope, then gives keyboard
 * focus to the email address field, so typing starts there.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Views.AccountSetup
{
	/// <summary>
	/// Interaction logic for AccountWelcomeView.xaml
	/// </summary>
	public partial class AccountWelcomeView : UserControl
	{
        #region Constructor

        public AccountWelcomeView()
		{
			InitializeComponent();

		    Loaded += (sender, args) =>
		                  {
		                      FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);
		                      Keyboard.Focus(emailAddress); 
		                  };
		}

	    #endregion
	}
}
