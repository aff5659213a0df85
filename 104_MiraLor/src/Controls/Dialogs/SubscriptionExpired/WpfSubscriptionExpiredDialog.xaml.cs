using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.SubscriptionExpired
{
    /// <summary>
    /// Window of the desktop build's subscription-expired dialog (WpfSubscriptionExpiredViewModel).
    /// </summary>
    public partial class WpfSubscriptionExpiredDialog : TileWindow, IDialogWindow
    {
        public WpfSubscriptionExpiredDialog()
        {
            InitializeComponent();
        }
    }
}
