/*
 * When loaded, makes this view the focused element of its enclosing focus scope, so focus lands
 * here whenever that scope gets keyboard focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalreRex.Mail.Wpf.Helpers;

namespace GalreRex.Mail.Wpf.Views.AccountSetup
{
    public partial class AccountOneLastStepView
    {
        public AccountOneLastStepView()
        {
            InitializeComponent();

            Loaded += (sender, args) =>
                      {
                          FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);
                      };
        }
    }
}
