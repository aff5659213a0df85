/*
 * Purchase notification window for this product, created by
 * OfficeSuitePurchaseNotificationService; its constructor applies the application resource
 * PurchaseNotificationStyle when the value under that key is a Style.
 */
using AutoUpdate.CustomNotifications.PurchaseNotification;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using System.Windows;

namespace OfficeSuiteAutoUpdate.CustomNotifications.PurchaseNotification
{
    internal class OfficeSuitePurchaseNotification : PurchaseNotificationBase
    {
        public OfficeSuitePurchaseNotification() : base()
        {
            if (Application.Current.FindResource("PurchaseNotificationStyle") is Style style)
            {
                this.Style = style;
            }
        }
    }
}
