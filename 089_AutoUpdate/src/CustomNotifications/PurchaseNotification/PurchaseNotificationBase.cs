using System.Windows;
using System.Windows.Input;

namespace AutoUpdate.CustomNotifications.PurchaseNotification
{
    /// <summary>
    /// The reminder of an unfinished purchase: its upgrade button completes the order in a suite app.
    /// </summary>
    public class PurchaseNotificationBase : CustomNotification
    {
        public static readonly DependencyProperty UpgradeCommandProperty =
            DependencyProperty.Register(nameof(UpgradeCommand), typeof(ICommand), typeof(PurchaseNotificationBase));

        public ICommand UpgradeCommand
        {
            get => (ICommand)GetValue(UpgradeCommandProperty);
            set => SetValue(UpgradeCommandProperty, value);
        }
    }
}
