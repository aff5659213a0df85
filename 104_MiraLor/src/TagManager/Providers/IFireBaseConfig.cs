/*
 * Contract choosing which NotificationMode is used for notifications.
 */
namespace MiraLor.TagManager.Providers;

public interface IFireBaseConfig
{
    NotificationMode GetNotificationMode();
}
