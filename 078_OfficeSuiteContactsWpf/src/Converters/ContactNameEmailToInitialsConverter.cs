namespace OfficeSuite.Contacts.Wpf.Converters
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    using OfficeSuite.Organizer.Wpf.Converters;

    /// <summary>
    /// The converter class to use to get contact initials based on name or email if name empty.
    /// Only works with two string arguments.
    /// First represents the Name, second the Email, which is used only if first is null or empty.
    /// </summary>
    internal class ContactNameEmailToInitialsConverter : IMultiValueConverter
    {
        #region Fields

        private static readonly StringToInitialsConverter stringToInitialsConverter = new StringToInitialsConverter();

        #endregion

        #region Public Methods and Operators

        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = null;
            // An empty array returns null.
            if (values.Any())
            {
                // A name that is not a string is treated as empty, so the email is used instead.
                var name = values[0] as string;

                if (!string.IsNullOrEmpty(name))
                {
                    convertedValue = stringToInitialsConverter.Convert(name, targetType, parameter, culture);
                }
                else if (values.Length > 1)
                {
                    // The email is passed on uncast, so whatever it holds goes straight to the
                    // initials converter.
                    convertedValue = stringToInitialsConverter.Convert(values[1], targetType, parameter, culture);
                }
            }

            // Null when there are no values, or when the name is empty and no second value exists.
            return convertedValue;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
