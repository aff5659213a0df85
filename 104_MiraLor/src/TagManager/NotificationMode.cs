/*
 * Notification modes with explicit values 0 to 2, so their numbers stay fixed even if the members
 * are reordered.
 */
namespace MiraLor.TagManager;

public enum NotificationMode
{
    Register = 0,
    Subscribe = 1,
    WebPush = 2,
}
