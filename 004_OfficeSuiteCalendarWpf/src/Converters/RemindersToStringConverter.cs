/*
 * Multi-binding converter that joins appointment reminders into one "; "-separated line of text.
 */
using OfficeSuite.Calendar.Wpf.Extensions;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using OfficeStrings = OfficeSuite.Localization.Resources.OfficeStrings;

namespace OfficeSuite.Calendar.Wpf.Converters;

public class RemindersToStringConverter : IMultiValueConverter
{
    public ILocalizationService Localization { get; set; }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // values[0] must be the reminder collection and values[1] a bool that chooses whether each
        // entry ends with its start time; any other input yields null.
        var reminders = values[0] as IEnumerable<AppointmentReminderViewModel>;

        if (reminders != null)
        {
            if (values[1] is bool includeStartAt)
            {
                // Localization is only a gate here: if the property is unset, the converter
                // returns null even for valid input.
                if (Localization != null)
                {
                    if (includeStartAt)
                    {
                        // Each entry reads as value, the time type's description and a localized
                        // phrase, plus the start time as hh:mm, or nothing after the phrase when
                        // StartAtTime is null.
                        return string.Join("; ",
                            reminders.Select(r => $"{r.TimeValue} {r.TimeType.ToDescription()} {OfficeStrings.OSM_Calendar_Appointment_BeforeStartAt} {r.StartAtTime?.ToString(@"hh\:mm")}"));
                    }

                    return string.Join("; ",
                        reminders.Select(r => $"{r.TimeValue} {r.TimeType.ToDescription()} {OfficeStrings.OSM_Calendar_Appointment_BeforeStart}"));
                }
            }
        }

        return null;
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
