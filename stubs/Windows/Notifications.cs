// Stand-in for the Windows Runtime API (Windows.Data.Xml.Dom, Windows.UI.Notifications): the
// suite's calls only. The operating system's toast display is not rebuilt: a notifier keeps the
// toasts it was asked to show, and a toast that it hides tells its listeners so.
using System;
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

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.UI.Notifications
{
    using Windows.Data.Xml.Dom;
    using Windows.Foundation;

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

        public event TypedEventHandler<ToastNotification, object> Activated;

        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;

        public event TypedEventHandler<ToastNotification, ToastFailedEventArgs> Failed;

        internal void OnDismissed(ToastDismissalReason reason) => Dismissed?.Invoke(this, new ToastDismissedEventArgs(reason));
    }

    public sealed class ToastActivatedEventArgs
    {
        public ToastActivatedEventArgs(string arguments) => Arguments = arguments;

        public string Arguments { get; }
    }

    public enum ToastDismissalReason
    {
        UserCanceled,
        ApplicationHidden,
        TimedOut,
    }

    public sealed class ToastDismissedEventArgs
    {
        public ToastDismissedEventArgs(ToastDismissalReason reason) => Reason = reason;

        public ToastDismissalReason Reason { get; }
    }

    public sealed class ToastFailedEventArgs
    {
        public ToastFailedEventArgs(Exception errorCode) => ErrorCode = errorCode;

        public Exception ErrorCode { get; }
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

        public void Hide(ToastNotification notification)
        {
            if (shown.Remove(notification))
            {
                notification.OnDismissed(ToastDismissalReason.ApplicationHidden);
            }
        }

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
