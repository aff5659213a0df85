// Stand-in for the Windows Runtime API (Windows.Data.Xml.Dom, Windows.UI.Notifications): the
// suite's calls only. The operating system's toast display is not rebuilt: a notifier keeps the
// toasts it was asked to show.
using System.Collections.Generic;

namespace Windows.Data.Xml.Dom
{
    public sealed class XmlDocument
    {
        private readonly global::System.Xml.XmlDocument document = new global::System.Xml.XmlDocument();

        /// <summary>
        /// Throws System.Xml.XmlException for text that is not well-formed XML.
        /// </summary>
        public void LoadXml(string xml) => document.LoadXml(xml);

        public string GetXml() => document.OuterXml;
    }
}

namespace Windows.UI.Notifications
{
    using Windows.Data.Xml.Dom;

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }

        public string Tag { get; set; }

        public string Group { get; set; }

        public bool SuppressPopup { get; set; }

        public NotificationData Data { get; set; }
    }

    /// <summary>
    /// The values that a shown toast's bound placeholders read.
    /// </summary>
    public sealed class NotificationData
    {
        public IDictionary<string, string> Values { get; } = new Dictionary<string, string>();
    }

    public enum NotificationUpdateResult
    {
        Succeeded,
        Failed,
        NotificationNotFound,
    }

    /// <summary>
    /// The process's toast display: one notifier, whose shown toasts the history removes.
    /// </summary>
    public static class ToastNotificationManager
    {
        private static readonly ToastNotifier notifier = new ToastNotifier();

        public static ToastNotifier CreateToastNotifier() => notifier;

        public static ToastNotificationHistory History { get; } = new ToastNotificationHistory(notifier);
    }

    public sealed class ToastNotificationHistory
    {
        private readonly ToastNotifier notifier;

        internal ToastNotificationHistory(ToastNotifier notifier) => this.notifier = notifier;

        public void Remove(string tag) => notifier.Remove(tag, null);

        public void Remove(string tag, string group) => notifier.Remove(tag, group);
    }

    public sealed class ToastNotifier
    {
        private readonly List<ToastNotification> shown = new List<ToastNotification>();

        public IReadOnlyList<ToastNotification> Shown => shown;

        public void Show(ToastNotification notification) => shown.Add(notification);

        /// <summary>
        /// Gives the shown toast with this tag and group the new data.
        /// </summary>
        public NotificationUpdateResult Update(NotificationData data, string tag, string group)
        {
            ToastNotification toast = shown.Find(t => t.Tag == tag && (string.IsNullOrEmpty(group) || t.Group == group));
            if (toast == null)
            {
                return NotificationUpdateResult.NotificationNotFound;
            }

            toast.Data = data;
            return NotificationUpdateResult.Succeeded;
        }

        internal void Remove(string tag, string group) => shown.RemoveAll(t => t.Tag == tag && (group == null || t.Group == group));
    }
}
