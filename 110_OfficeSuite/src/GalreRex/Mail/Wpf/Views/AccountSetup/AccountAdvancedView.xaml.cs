/*
 * Code-behind for an account setup view. Once the view has loaded, it moves keyboard focus into
 * the incoming server address box of its embedded control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalreRex.Mail.Wpf.Views.AccountSetup
{
    /// <summary>
    /// Interaction logic for AccountAdvancedView.xaml
    /// </summary>
    public partial class AccountAdvancedView : UserControl
    {
        public AccountAdvancedView()
        {
            InitializeComponent();
            // Waits for Loaded because the text box can only take keyboard focus once it is part
            // of the live visual tree.
            Loaded += (sender, args) => Keyboard.Focus(this.imapPop3Control.IncomingServerAddressTextBox);
        }
    }
}
