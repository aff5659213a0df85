/*
 * Shows, updates and removes Windows progress toasts keyed by tag and optional group. Showing
 * builds toast XML whose progress status, value and value text are bindings, then attaches
 * NotificationData that fills them. Updating sends only new NotificationData for the same tag and
 * group, so the toast must first have been shown with those identifiers. Hiding removes the toast
 * from the notification history.
 */
using System.Globalization;
using System.Security;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.Notifications;

public class ToastNotificationService(ILogger logger) : IToastNotificationService
{
    public void ShowProgressToast(ProgressToastNotification progressToastNotification)
    {
        logger.LogInfo($"ToastNotificationService: Showing progress toast with tag '{progressToastNotification.Tag}'.");

        // Double braces in the interpolated string emit literal binding placeholders such as
        // {progressStatus}, which NotificationData fills. Title, message and progress title are
        // XML-escaped; an empty title or message omits its text element, and the logo URI is
        // inserted as its ToString text.
        var template = $@"
<toast>
    <visual>
        <binding template=""ToastGeneric"">
            {(string.IsNullOrEmpty(progressToastNotification.Title) ? "" : $"<text>{SecurityElement.Escape(progressToastNotification.Title)}</text>")}
            {(string.IsNullOrEmpty(progressToastNotification.Message) ? "" : $"<text>{SecurityElement.Escape(progressToastNotification.Message)}</text>")}
            <progress
                title=""{SecurityElement.Escape(progressToastNotification.ProgressTitle)}""
                status=""{{progressStatus}}""
                value=""{{progressValue}}""
                valueStringOverride=""{{progressValueString}}""
            />
            {(progressToastNotification.AppLogoUri == null ? "" : $"<image src=\"{progressToastNotification.AppLogoUri.ToString()}\" placement=\"appLogoOverride\" />")}
        </binding>
    </visual>
</toast>";

        var xmlDoc = new global::Windows.Data.Xml.Dom.XmlDocument();
        xmlDoc.LoadXml(template);

        var toast = new global::Windows.UI.Notifications.ToastNotification(xmlDoc)
        {
            Tag = progressToastNotification.Tag,
            SuppressPopup = false,
        };

        // Group is set only when non-empty, matching the check in HideProgressToast.
        if (!string.IsNullOrEmpty(progressToastNotification.Group))
        {
            toast.Group = progressToastNotification.Group;
        }

        var data = this.CreateNotificationData(progressToastNotification);
        toast.Data = data;

        var notifier = global::Windows.UI.Notifications.ToastNotificationManager.CreateToastNotifier();
        notifier.Show(toast);
    }

    public void UpdateProgressToast(ProgressToastNotification progressToastNotification)
    {
        logger.LogInfo($"ToastNotificationService: Updating progress toast with tag '{progressToastNotification.Tag}'.");

        var data = this.CreateNotificationData(progressToastNotification);

        var notifier = global::Windows.UI.Notifications.ToastNotificationManager.CreateToastNotifier();
        // Update matches the toast by tag and group; a toast that was never shown or was already
        // dismissed gives a non-success result, which is only logged.
        var result = notifier.Update(data, progressToastNotification.Tag, progressToastNotification.Group);

        if (result != global::Windows.UI.Notifications.NotificationUpdateResult.Succeeded)
        {
            logger.LogWarn($"ToastNotificationService: Failed to update progress toast with tag '{progressToastNotification.Tag}'. Result: {result}");
        }
    }

    public void HideProgressToast(ProgressToastNotification progressToastNotification)
    {
        logger.LogInfo($"ToastNotificationService: Hiding progress toast with tag '{progressToastNotification.Tag}'.");

        if (!string.IsNullOrEmpty(progressToastNotification.Group))
        {
            global::Windows.UI.Notifications.ToastNotificationManager.History.Remove(progressToastNotification.Tag, progressToastNotification.Group);
        }
        else
        {
            global::Windows.UI.Notifications.ToastNotificationManager.History.Remove(progressToastNotification.Tag);
        }
    }

    /// <summary>
    /// ProgressValue is used as a fraction: 0.456 yields value "0.456" and text "46%", rounded by
    /// the "0" format. Invariant culture keeps "." as the decimal separator whatever the user's
    /// locale.
    /// </summary>
    private global::Windows.UI.Notifications.NotificationData CreateNotificationData(ProgressToastNotification progressToastNotification)
    {
        return new global::Windows.UI.Notifications.NotificationData
        {
            Values =
            {
                ["progressValue"] = progressToastNotification.ProgressValue.ToString(CultureInfo.InvariantCulture),
                ["progressValueString"] = (progressToastNotification.ProgressValue * 100).ToString("0", CultureInfo.InvariantCulture) + "%",
                ["progressStatus"] = progressToastNotification.ProgressStatus,
            },
        };
    }
}
