/*
 * Shows timeline placeholders with the placeholder template and every other item, null included,
 * with the account item template.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;

namespace OfficeSuite.Calendar.Wpf.Styles
{
    internal class FreeBusyItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AccountItemTemplate { get; set; }

        public DataTemplate PlaceholderTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The account template is the default and is replaced only for
            // TimelineAccountPlaceholder items.
            DataTemplate selectedTemplate = this.AccountItemTemplate;

            if (item is TimelineAccountPlaceholder)
            {
                selectedTemplate = this.PlaceholderTemplate;
            }

            return selectedTemplate;
        }
    }
}
