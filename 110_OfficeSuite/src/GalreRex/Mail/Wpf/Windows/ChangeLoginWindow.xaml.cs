/*
 * Window whose constructor passes a mail account and connection type to the ChangeLoginView
 * declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Core;

namespace GalreRex.Mail.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for ChangeLoginWindow.xaml
    /// </summary>
    public partial class ChangeLoginWindow : Window
    {
        public ChangeLoginWindow(IMailAccount mailAccount, ConnectionType connectionType)
        {
            InitializeComponent();
            // The view must exist first, so these assignments come after InitializeComponent
            // builds the named element.
            ChangeLoginView.MailAccount = mailAccount;
            ChangeLoginView.ConnectionType = connectionType;
        }
    }
}
