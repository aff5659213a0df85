/*
 * Code-behind for the account connect setup view; on Loaded, it makes the view itself the focused
 * element of its nearest focus scope, so keyboard input starts at the view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Views.AccountSetup
{
    /// <summary>
    ///     Interaction logic for AccountConnectView.xaml.
    /// </summary>
    public partial class AccountConnectView : UserControl
    {
        public AccountConnectView()
        {
            InitializeComponent();
            Loaded += (sender, args) =>
                      {
                          FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);
                      };
        }
    }
}
