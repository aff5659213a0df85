/*
 * Code-behind for the OAuth account setup view; on Loaded, it focuses the view within its focus
 * scope, and a mouse press on the copy-link label copies the URL box's text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Views.AccountSetup
{
    /// <summary>
    ///     Interaction logic for AccountOAuthView.xaml.
    /// </summary>
    public partial class AccountOAuthView : UserControl
    {
        public AccountOAuthView()
        {
            InitializeComponent();

            Loaded += (sender, args) =>
                      {
                          FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);
                      };
        }

        private void CopyLinkLabel_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Copies whatever text the URL box holds when the label is pressed.
            Clipboard.SetText(UrlTextBox.Text);
        }
    }
}
