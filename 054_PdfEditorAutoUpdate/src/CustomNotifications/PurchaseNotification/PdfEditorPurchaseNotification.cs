using AutoUpdate.CustomNotifications.PurchaseNotification;
using System.Windows;

namespace PdfEditorAutoUpdate.CustomNotifications.PurchaseNotification
{
    /// <summary>
    /// The PDF editor's reminder of an unfinished purchase, styled by the updater's "PurchaseNotificationStyle".
    /// </summary>
    internal class PdfEditorPurchaseNotification : PurchaseNotificationBase
    {
        public PdfEditorPurchaseNotification() : base()
        {
            if (Application.Current.FindResource("PurchaseNotificationStyle") is Style style)
            {
                this.Style = style;
            }
        }
    }
}
