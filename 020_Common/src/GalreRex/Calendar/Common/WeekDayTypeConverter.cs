using System;
using System.ComponentModel;
using System.Globalization;
using OfficeSuite.Calendar.Domain;

namespace OfficeSuite.Calendar.Common;

/// <summary>
/// Reads and writes a WeekDay in the "offset;day" text that WeekDay.ToString gives, e.g. "-1;1"
/// for the last Monday, so stored recurrence days come back as they were saved.
/// </summary>
public class WeekDayTypeConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value is string text)
        {
            string[] parts = text.Split(';');
            if (parts.Length != 2)
            {
                throw new FormatException($"'{text}' is not a week day in the form offset;day.");
            }

            int offset = int.Parse(parts[0], CultureInfo.InvariantCulture);
            var dayOfWeek = (DayOfWeek)int.Parse(parts[1], CultureInfo.InvariantCulture);
            return new WeekDay(dayOfWeek, offset);
        }

        return base.ConvertFrom(context, culture, value);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (destinationType == typeof(string) && value is WeekDay weekDay)
        {
            return weekDay.ToString();
        }

        return base.ConvertTo(context, culture, value, destinationType);
    }
}
