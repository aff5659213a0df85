using System.Windows;
using System.Windows.Input;

namespace AutoUpdate.CustomNotifications.TrialExpiredNotification
{
    /// <summary>
    /// Tells the user that the trial started without a card has ended; its upgrade button opens a
    /// suite app.
    /// </summary>
    public class TrialExpiredNotificationBase : CustomNotification
    {
        public static readonly DependencyProperty UpgradeCommandProperty =
            DependencyProperty.Register(nameof(UpgradeCommand), typeof(ICommand), typeof(TrialExpiredNotificationBase));

        public ICommand UpgradeCommand
        {
            get => (ICommand)GetValue(UpgradeCommandProperty);
            set => SetValue(UpgradeCommandProperty, value);
        }
    }
}
