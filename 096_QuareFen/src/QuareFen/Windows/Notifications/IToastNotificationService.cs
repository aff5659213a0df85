/*
 * Shows, updates and hides a progress toast. All three calls take a ProgressToastNotification, so
 * one instance can be passed through show, update and hide.
 */
namespace QuareFen.Windows.Notifications;

public interface IToastNotificationService
{
    void ShowProgressToast(ProgressToastNotification progressToastNotification);

    void UpdateProgressToast(ProgressToastNotification progressToastNotification);

    void HideProgressToast(ProgressToastNotification progressToastNotification);
}
