/*
 * When loaded, makes this control the focused element of its focus scope, which sets logical focus
 * rather than moving keyboard focus to a child.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Views.AccountSetup
{
	/// <summary>
	/// Interaction logic for AccountOneLastStepView.xaml
	/// </summary>
	public partial class AccountOneLastStepView : UserControl
	{
        #region Constructor

		public AccountOneLastStepView()
		{
			InitializeComponent();

		    Loaded += (sender, args) => 
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);
		}

	    #endregion
	}
}
