/*
 * Code-behind for the connect step of account setup. Its only behaviour is to claim logical focus
 * in its focus scope once loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalreRex.Mail.Wpf.Views.AccountSetup
{
    /// <summary>
    /// Interaction logic for AccountConnectView.xaml
    /// </summary>
    public partial class AccountConnectView : UserControl
    {
        public AccountConnectView()
        {
            InitializeComponent();
            // Deferred to Loaded so that the view is already attached to a parent focus scope.
            Loaded += (sender, args) => {FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);};
        }
    }
}
