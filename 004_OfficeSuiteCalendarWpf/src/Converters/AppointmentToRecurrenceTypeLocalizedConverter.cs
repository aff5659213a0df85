/*
 * Turns a ScheduleView recurrence pattern into localized text for its repeat frequency.
 * GetCurrenceType maps the pattern's frequency onto the suite's RecurrenceType enum, and the
 * shared LocalizationConverter produces the text for that value. Converting back leaves the source
 * untouched.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Converters;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Calendar.Wpf.Converters
{
    public class AppointmentToRecurrenceTypeLocalizedConverter : IValueConverter
    {
        /// <summary>
        /// Shared by all instances; KeyFormat gives the pattern from which the lookup keys for the
        /// recurrence types are built.
        /// </summary>
        private static LocalizationConverter localizationConverter
            = new LocalizationConverter() { KeyFormat = "OSM_Calendar_ScheduleView_{0}" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RecurrenceType recurrenceType = GetCurrenceType(value);
            return localizationConverter.Convert(recurrenceType, targetType, parameter, culture);
        }

        /// <summary>
        /// Daily, Weekly, Monthly and Yearly map one to one. Any other frequency, a null value or a
        /// value that is not a RecurrencePattern gives RecurrenceType.None.
        /// </summary>
        private RecurrenceType GetCurrenceType(object value)
        {
            RecurrenceType result = RecurrenceType.None;
            RecurrencePattern recurrencePattern = value as RecurrencePattern;

            if (recurrencePattern != null)
            {
                switch (recurrencePattern.Frequency)
                {
                    case RecurrenceFrequency.Daily:
                        result = RecurrenceType.Daily;
                        break;
                    case RecurrenceFrequency.Weekly:
                        result = RecurrenceType.Weekly;
                        break;
                    case RecurrenceFrequency.Monthly:
                        result = RecurrenceType.Monthly;
                        break;
                    case RecurrenceFrequency.Yearly:
                        result = RecurrenceType.Yearly;
                        break;
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing tells WPF not to write anything back, so the binding acts one-way.
            return Binding.DoNothing;
        }
    }
}
