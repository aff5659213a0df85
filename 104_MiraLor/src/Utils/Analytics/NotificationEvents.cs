/*
 * One event name; TrackNotification carries type and action as parameters.
 */
namespace MiraLor.Utils.Analytics
{
    public static class NotificationEvents
    {
        public const string notification = "notification";
    }
}
