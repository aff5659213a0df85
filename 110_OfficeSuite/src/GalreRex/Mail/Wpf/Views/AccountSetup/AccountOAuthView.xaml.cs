/*
 * Code-behind for the OAuth setup step. It claims logical focus when loaded, and a mouse press on
 * a label copies the URL text box contents to the clipboard.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalreRex.Mail.Wpf.Views.AccountSetup
{
    /// <summary>
    /// Interaction logic for AccountOAuthView.xaml
    /// </summary>
    public partial class AccountOAuthView : UserControl
    {
        public AccountOAuthView()
        {
            InitializeComponent();
            Loaded += (sender, args) => {FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this);};
        }

        private void CopyLinkLabel_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Reads the box at the moment of the press, so whatever it currently shows is what
            // gets copied.
            Clipboard.SetText(UrlTextBox.Text);
        }
    }
}
