// Stand-in for the Windows Runtime API (Windows.Data.Xml.Dom, Windows.UI.Notifications): the
// suite's calls only. The operating system's toast display is not rebuilt: a notifier keeps the
// toasts it was asked to show.
using System.Collections.Generic;

namespace Windows.Data.Xml.Dom
{
    public sealed class XmlDocument
    {
        private readonly System.Xml.XmlDocument document = new System.Xml.XmlDocument();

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
    }

    public sealed class ToastNotifier
    {
        private readonly List<ToastNotification> shown = new List<ToastNotification>();

        public IReadOnlyList<ToastNotification> Shown => shown;

        public void Show(ToastNotification notification) => shown.Add(notification);
    }
}
