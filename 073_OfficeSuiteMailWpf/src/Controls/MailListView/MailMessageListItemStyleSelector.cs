/*
 * Chooses the mail list row style. Items with an Account get MailMessageStyle, and items without
 * one get GroupStyle.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Mail.Wpf.ViewModels;

namespace OfficeSuite.Mail.Wpf.Controls.MailListView
{
    class MailMessageListItemStyleSelector : StyleSelector
    {
        public Style MailMessageStyle { get; set; }
        public Style GroupStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Any item that is not a MailMessageSummaryViewModel makes the as cast null, and
            // reading Account throws.
            if ((item as MailMessageSummaryViewModel).Account != null)
            {
                return MailMessageStyle;
            }

            return GroupStyle;
        }
    }
}
