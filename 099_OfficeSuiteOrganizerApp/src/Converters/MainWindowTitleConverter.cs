/*
 * Builds the main window title from a multi-binding of up to three values. Each value that is
 * present is followed by " - ", and the fixed name "ElranexMail" always comes last. When values[0]
 * is set, only its names are used. Otherwise values[1] supplies an account label and values[2] a
 * custom title.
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

        /// <summary>
        /// At least one entry is always read, and the account-label path reads up to three, so the
        /// multi-binding must supply three values.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var titleBuilder = new StringBuilder();

            if (values[0] != DependencyProperty.UnsetValue)
            {
                // A set value that matches neither interface, or has a blank name, adds nothing,
                // which leaves just "ElranexMail".
                var source = values[0] as IMailListSource;
                if (source != null && !string.IsNullOrWhiteSpace(source.Name))
                {
                    titleBuilder.Append(source.Name);
                    titleBuilder.Append(MainWindowTitleConverter.separator);
                }
                // An object implementing both interfaces has its name added twice, e.g. "Inbox -
                // Inbox - ElranexMail".
                var calendar = values[0] as INamedObject;
                if (calendar != null && !string.IsNullOrWhiteSpace(calendar.Name))
                {
                    titleBuilder.Append(calendar.Name);
                    titleBuilder.Append(MainWindowTitleConverter.separator);
                }
            }
            else if (values[1] != DependencyProperty.UnsetValue)
            {
                // Empty labels are still appended, giving " - ElranexMail".
                var preTitleAccountLabel = values[1] as string;
                if (preTitleAccountLabel != null)
                {
                    titleBuilder.Append(preTitleAccountLabel);
                    titleBuilder.Append(MainWindowTitleConverter.separator);
                }

                // The custom title is used only on this path, even when values[1] is null. For
                // example, the label "Work" with the title "Drafts" gives "Work - Drafts -
                // ElranexMail".
                if (values[2] != DependencyProperty.UnsetValue)
                {
                    var customTitle = values[2] as string;
                    if (customTitle != null)
                    {
                        titleBuilder.Append(customTitle);
                        titleBuilder.Append(MainWindowTitleConverter.separator);
                    }
                }
            }

            titleBuilder.Append("ElranexMail");

            return titleBuilder.ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
