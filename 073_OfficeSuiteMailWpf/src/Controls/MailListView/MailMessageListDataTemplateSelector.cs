/*
 * Chooses the mail list row template. Items whose view model has an Account get the message
 * template; all others get the group template.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.ViewModels;

namespace OfficeSuite.Mail.Wpf.Controls.MailListView
{
    class MailMessageListDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MailMessageDataTemplate { get; set; }
        public DataTemplate GroupDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The item must be a MailMessageSummaryViewModel. For any other type the as cast
            // yields null and reading Account throws.
            if ((item as MailMessageSummaryViewModel).Account != null)
            {
                return MailMessageDataTemplate;
            }

            return GroupDataTemplate;
        }
    }
}
