/*
 * One-way WPF converter that chooses between two settable contents. It returns InitialsContent
 * when the bound value is a non-blank string, and EmptyInitialsContent for blank, whitespace-only,
 * null or non-string values.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Organizer.Wpf.Controls.MailAddressPopup.Converters
{
    public class MailAddressPopupIconConverter : IValueConverter
    {
        public object InitialsContent { get; set; }

        public object EmptyInitialsContent { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!string.IsNullOrWhiteSpace(value as string))
            {
                return this.InitialsContent;
            }
            return this.EmptyInitialsContent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported and throws.
            throw new NotImplementedException();
        }
    }
}
