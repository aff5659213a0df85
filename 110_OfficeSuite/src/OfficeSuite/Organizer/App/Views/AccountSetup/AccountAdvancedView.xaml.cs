/*
 * Code-behind for the advanced account setup view; when loaded, it gives keyboard focus to the
 * incoming server address box of the embedded imapPop3Control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Views.AccountSetup
{
    /// <summary>
    /// Interaction logic for AccountAdvancedView.xaml.
    /// </summary>
    public partial class AccountAdvancedView : UserControl
    {
        public AccountAdvancedView()
        {
            InitializeComponent();
            // Waiting for Loaded means the box is in the visual tree and can accept focus.
            Loaded += (sender, args) =>
                      {
                          Keyboard.Focus(imapPop3Control.IncomingServerAddressTextBox);
                      };
        }
    }
}
