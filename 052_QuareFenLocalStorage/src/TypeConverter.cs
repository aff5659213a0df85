/*
 * Converts a stored database value to a requested type T. Nullable targets are unwrapped, so null
 * gives default; a long aimed at DateTime is read as ticks; enums go through their underlying
 * integer type; everything else uses Convert.ChangeType with the invariant culture.
 */
using System;
using System.Globalization;

namespace QuareFen.LocalStorage
{
    public static class TypeConverter
    {
        private static readonly Type DateTimeType = typeof(DateTime);

        public static T ConvertValue<T>(object value)
        {
            Type targetType = typeof(T);
            if (Nullable.GetUnderlyingType(targetType) != null)
            {
                if (value == null)
                    return default(T);

                targetType = Nullable.GetUnderlyingType(targetType);
            }

            // dates are stored as ticks
            if (targetType == DateTimeType && value is long ticks)
                return (T)(object)new DateTime(ticks);

            // For example, a stored long 2 for an int-backed enum becomes int 2 and then the enum
            // member whose value is 2.
            if (targetType.IsEnum)
            {
                Type underlyingType = Enum.GetUnderlyingType(targetType);
                object underlyingValue = Convert.ChangeType(value, underlyingType, CultureInfo.InvariantCulture);
                return (T)Enum.ToObject(targetType, underlyingValue);
            }

            return (T)Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
        }
    }
}
