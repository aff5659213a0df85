/*
 * Holds the tag and optional group that identify a toast; both are set once at construction.
 */
namespace QuareFen.Windows.Notifications;

public class ToastNotificationBase
{
    public ToastNotificationBase(string tag) : this(tag, null)
    {
    }

    public ToastNotificationBase(string tag, string group)
    {
        Tag = tag;
        Group = group;
    }

    public string Tag { get; }

    public string Group { get; }
}
