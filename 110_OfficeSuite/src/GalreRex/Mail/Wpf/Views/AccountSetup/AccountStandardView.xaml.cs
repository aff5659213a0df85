/*
 * Once loaded and able to take focus, puts keyboard focus in the password box of the user name and
 * password control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalreRex.Mail.Wpf.Views.AccountSetup
{
    public partial class AccountStandardView
    {
        public AccountStandardView()
        {
            InitializeComponent();

            Loaded += (sender, args) => Keyboard.Focus(this.UserNameAndPasswordControl.PasswordBox);
        }
    }
}
