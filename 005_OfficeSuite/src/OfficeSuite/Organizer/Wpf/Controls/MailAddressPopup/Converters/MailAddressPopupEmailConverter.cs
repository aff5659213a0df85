/*
 * Implements a one-way binding converter that returns the popup's email only when it differs,
 * ignoring case, from the first-row display name. Otherwise, and for any value that is not an
 * IMailAddressPopupViewModel, it returns null, so the address is not shown twice. ConvertBack is
 * not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Organizer.Wpf.Controls.ViewModels;

namespace OfficeSuite.Organizer.Wpf.Controls.MailAddressPopup.Converters
{
    public class MailAddressPopupEmailConverter : IValueConverter
    {
        public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo culture)
        {
            if (value is IMailAddressPopupViewModel viewModel 
                && !viewModel.MailAddressPopupFirstRowDisplayName.Equals(viewModel.Email, StringComparison.OrdinalIgnoreCase))
            {
                return viewModel.Email;
            }

            return null;
        }

        public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
