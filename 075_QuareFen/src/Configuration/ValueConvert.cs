using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace QuareFen.Configuration
{
    /// <summary>
    /// Conversions of configuration values; a value that does not convert reads as not found.
    /// </summary>
    public static class ValueConvert
    {
        public static bool TryConvert<T>(XElement element, IValueConverter<T> valueConverter, out T value)
        {
            try
            {
                value = valueConverter.Convert(element);
                return true;
            }
            catch (Exception)
            {
                value = default!;
                return false;
            }
        }

        /// <summary>
        /// Converts text with the type's own converter, culture-invariant.
        /// </summary>
        public static bool TryConvert<T>(string text, out T value)
        {
            try
            {
                value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text.Trim());
                return true;
            }
            catch (Exception)
            {
                value = default!;
                return false;
            }
        }
    }
}
