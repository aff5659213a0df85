/*
 * On load, sets this view as its focus scope's focused element, then moves keyboard focus into the
 * email address field.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalreRex.Mail.Wpf.Helpers;

namespace GalreRex.Mail.Wpf.Views.AccountSetup
{
    public partial class AccountWelcomeView
    {
        public AccountWelcomeView()
        {
            InitializeComponent();

            Loaded += (sender, args) =>
                      {
                          FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);
                          Keyboard.Focus(emailAddress);
                      };
        }
    }
}
