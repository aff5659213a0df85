/*
 * Window that passes the given mail account and connection type to its embedded change-login view.
 */
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Core;
using System.Windows;
using System.Windows.Controls;

namespace GalreRex.Mail.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for ChangeGmailLoginWindow.xaml
    /// </summary>
    public partial class ChangeGmailLoginWindow : Window
    {
        public ChangeGmailLoginWindow(IMailAccount mailAccount, ConnectionType connectionType)
        {
            InitializeComponent();
            // These are set after InitializeComponent because ChangeLoginView is created by the
            // XAML load and is null before it.
            ChangeLoginView.MailAccount = mailAccount;
            ChangeLoginView.ConnectionType = connectionType;
        }
    }
}
