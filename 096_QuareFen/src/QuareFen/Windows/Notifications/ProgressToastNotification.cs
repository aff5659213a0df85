/*
 * Holds the text, progress and logo values for one progress toast, identified by a non-empty tag
 * that updates and removal use to find it.
 */
namespace QuareFen.Windows.Notifications;

public class ProgressToastNotification : ToastNotificationBase
{
    public ProgressToastNotification(string tag) : this(tag, null)
    {
    }

    public ProgressToastNotification(string tag, string group) : base(tag, group)
    {
        // Checks the Tag assigned by the base; null or empty throws.
        if (string.IsNullOrEmpty(Tag))
        {
            throw new ArgumentNullException(nameof(Tag));
        }
    }

    public string Title { get; set; }

    public string Message { get; set; }

    public string ProgressTitle { get; set; }

    public string ProgressStatus { get; set; }

    public double ProgressValue { get; set; }

    public Uri AppLogoUri { get; set; }
}
