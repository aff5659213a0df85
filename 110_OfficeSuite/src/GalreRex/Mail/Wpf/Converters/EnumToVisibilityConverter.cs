/*
 * Converts an enum value to a Visibility for WPF bindings: Visible when the value matches one of
 * the parameter's entries, otherwise NotFoundVisibility. Convert chooses between two ways of
 * matching based on UseEnumCollectionAsParameter: a comma-separated string of names, or a
 * collection of enum values. Converting back does nothing.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GalreRex.Mail.Wpf.Converters
{
    public class EnumToVisibilityConverter : IValueConverter
    {
        private Visibility notFoundVisibilty = Visibility.Collapsed;

        /// <summary>
        /// Default Visibility when our value can't be found in the enum.
        /// </summary>
        public Visibility NotFoundVisibility
        {
            get { return notFoundVisibilty; }
            set { notFoundVisibilty = value; }
        }
        public bool UseEnumCollectionAsParameter { get; set; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or parameter, or a value that isn't an enum, yields Collapsed whatever
            // NotFoundVisibility is set to.
            if(value == null || parameter == null || !(value is Enum))
            {
                return Visibility.Collapsed;
            }

            if (UseEnumCollectionAsParameter)
            {
                return ConvertUsingEnumCollection(value, parameter);
            }

            return ConvertUsingStrings(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        private object ConvertUsingStrings(object value, object parameter)
        {
            string enumValue = value.ToString();
            string targetValue = parameter.ToString();
            bool found = false;

            // The enum's name is compared case-sensitively with each trimmed entry; e.g. value
            // Read with parameter "Unread, Read" gives Visible.
            foreach (string s in targetValue.Split(','))
            {
                found = enumValue == s.Trim();

                if (found)
                {
                    break;
                }
            }

            return found ? Visibility.Visible : NotFoundVisibility;
        }

        private object ConvertUsingEnumCollection(object value, object parameter)
        {
            // A parameter that isn't an ICollection yields Collapsed, not NotFoundVisibility.
            if(!(parameter is ICollection))
            {
                return Visibility.Collapsed;
            }

            ICollection parameters = (ICollection)parameter;
            bool found = false;

            foreach(var p in parameters)
            {
                // Enum Equals also checks the type, so an int with the same numeric value never
                // matches; entries must be values of the same enum.
                found = value.Equals(p);
                if (found)
                {
                    break;
                }
            }

            return found ? Visibility.Visible : NotFoundVisibility;
        }       
    }
}
