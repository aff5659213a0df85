/*
 * One-way WPF converter that picks the text shown for a mail address popup view model.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Organizer.Wpf.Controls.ViewModels;

namespace OfficeSuite.Organizer.Wpf.Controls.MailAddressPopup.Converters
{
    public class MailAddressPopupDisplayNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IMailAddressPopupViewModel address)
            {
                // The display name is used only when it is not blank and differs from Email
                // ignoring case. A name that merely repeats the address in other letter case falls
                // back to Email.
                if (!string.IsNullOrWhiteSpace(address.DisplayName) && !address.DisplayName.Equals(address.Email, StringComparison.OrdinalIgnoreCase))
                {
                    return address.DisplayName;
                }
                else
                {
                    return address.Email;
                }
            }
            // Values that are not IMailAddressPopupViewModel, including null, give null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
