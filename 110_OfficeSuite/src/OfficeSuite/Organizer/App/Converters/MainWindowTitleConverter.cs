/*
 * Multi-binding converter that builds the main window title by joining up to three bound values
 * with " - " and always ending in "OfficeSuite Mail". A set first value decides the title alone.
 * Otherwise the second and third values are used.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.App.Converters
{
    public class MainWindowTitleConverter : IMultiValueConverter
    {
        private const string separator = " - "; 
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            StringBuilder titleBuilder = new StringBuilder();

            // A set first value makes the second and third ignored. For example, a mail list
            // source named "Inbox" gives "Inbox - OfficeSuite Mail".
            if (values[0] != DependencyProperty.UnsetValue)
            {
                if (values[0] is IMailListSource iMailListSource && !string.IsNullOrWhiteSpace(iMailListSource.Name))
                {
                    titleBuilder.Append(iMailListSource.Name);
                    titleBuilder.Append(separator);
                }
                // Not an else: an object that implements both interfaces with non-blank names
                // contributes both names.
                if (values[0] is INamedObject iNamedObject && !string.IsNullOrWhiteSpace(iNamedObject.Name))
                {
                    titleBuilder.Append(iNamedObject.Name);
                    titleBuilder.Append(separator);
                }
            }
            else if (values[1] != DependencyProperty.UnsetValue)
            {
                // Example: "Draft" with third value "X" gives "Draft - X - OfficeSuite Mail". This
                // branch reads values[2], so the binding must supply three values.
                if (values[1] is string unsavedDocumentName)
                {
                    titleBuilder.Append(unsavedDocumentName);
                    titleBuilder.Append(separator);
                }
                if (values[2] != DependencyProperty.UnsetValue)
                {
                    if (values[2] is string branding)
                    {
                        titleBuilder.Append(branding);
                        titleBuilder.Append(separator);
                    }
                }
            }

            titleBuilder.Append("OfficeSuite Mail");

            return titleBuilder.ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Titles are display-only and are never converted back.
            throw new NotSupportedException();
        }
    }
}
