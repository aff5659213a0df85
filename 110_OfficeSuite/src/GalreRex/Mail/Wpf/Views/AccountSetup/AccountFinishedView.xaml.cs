/*
 * Code-behind for the final setup step. After loading, it registers itself as the focused element
 * of its enclosing focus scope.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalreRex.Mail.Wpf.Views.AccountSetup
{
    /// <summary>
    /// Interaction logic for AccountFinishedView.xaml
    /// </summary>
    public partial class AccountFinishedView : UserControl
    {
        public AccountFinishedView()
        {
            InitializeComponent();
            // Uses the same Loaded focus pattern as the other setup views.
            Loaded += (sender, args) => {FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);};
        }
    }
}
