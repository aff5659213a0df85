using CommonServiceLocator;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Organizer.Wpf.Converters
{
    public class EnumToLocalizedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not an enum, or an enum member without a Description, leaves the
            // target unchanged.
            object retVal = Binding.DoNothing;
            if (value is Enum enumValue)
            {
                var attribute = GetAttributeOfType<DescriptionAttribute>(enumValue);
                if (attribute != null)
                {
                    // The Description text is used as a resource key, not shown directly.
                    retVal = Localization.Localize(attribute.Description);
                }
            }

            return retVal;
        }

        private T GetAttributeOfType<T>(Enum enumVal) where T : Attribute
        {
            // ToString returns a combined or numeric string for flag combinations and undefined
            // values, so GetMember returns an empty array and no attribute is found.
            var members = enumVal.GetType().GetMember(enumVal.ToString());
            if (members.Length == 0)
            {
                return null;
            }
            var attributes = members[0].GetCustomAttributes(typeof(T), false);
            return (attributes.Length > 0) ? (T)attributes[0] : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing; // This converter, only go to string, so no return for ConvertBack
        }

        /// <summary>
        /// This is resolved when the converter is created, so the service locator must already be
        /// set up before XAML builds the converter.
        /// </summary>
        public ILocalizationService Localization { get; set; } = ServiceLocator.Current.GetInstance<ILocalizationService>();
    }
}
