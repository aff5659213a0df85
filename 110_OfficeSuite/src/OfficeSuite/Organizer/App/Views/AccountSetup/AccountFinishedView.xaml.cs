/*
 * Code-behind for the account finished setup view; on Loaded, it makes the view itself the focused
 * element of its nearest focus scope, so keyboard input starts at this view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Views.AccountSetup
{
    /// <summary>
    ///     Interaction logic for AccountFinishedView.xaml.
    /// </summary>
    public partial class AccountFinishedView : UserControl
    {
        public AccountFinishedView()
        {
            InitializeComponent();
            Loaded += (sender, args) =>
                      {
                          FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);
                      };
        }
    }
}
