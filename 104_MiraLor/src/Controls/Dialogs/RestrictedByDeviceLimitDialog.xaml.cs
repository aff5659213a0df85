using System.Windows;
using QuareFen.Wpf.Dialogs;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Tells the user, after a sign-in or at start, that the account's subscription is used on as
    /// many devices as it allows; closes on OK.
    /// </summary>
    public partial class RestrictedByDeviceLimitDialog : DialogWindow2
    {
        public RestrictedByDeviceLimitDialog()
        {
            InitializeComponent();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
