/*
 * Translates how an appointment is shown (busy, free and so on) into a localized label and into
 * the EventTransparency value it is stored with.
 */
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common;
using System;

namespace OfficeSuite.Calendar.Wpf.Extensions
{
    public static class AppointmentShowAsTypeTypeExtensions
    {
        public static string ToDescription(this AppointmentShowAsType showAsType)
        {
            // Unmapped values throw ArgumentException here, unlike GetTransparency, which falls
            // back instead.
            return showAsType switch
            {
                AppointmentShowAsType.Busy => OfficeStrings.OSM_CalendarAppointmentBusy,
                AppointmentShowAsType.Tentative => OfficeStrings.OSM_CalendarAppointmentTentative,
                AppointmentShowAsType.Free => OfficeStrings.OSM_CalendarAppointmentFree,
                AppointmentShowAsType.OutOfOffice => OfficeStrings.OSM_CalendarAppointmentOutOfOffice,
                AppointmentShowAsType.WorkingElsewhere =>OfficeStrings.OSM_CalendarAppointmentWorkingElsewhere,
                _ => throw new ArgumentException(string.Format("Unsupported value AppointmentShowAsType value '{0}'", showAsType)),
            };
        }

        /// <summary>
        /// The transparency that an event shown as this is stored with.
        /// </summary>
        public static EventTransparency GetTransparency(this AppointmentShowAsType showAsType)
        {
            // Each of the five show-as values maps to the transparency of the same name, except
            // that Busy is stored as Opaque and Free as Transparent. Any other value returns
            // EventTransparency.None instead of throwing.
            return showAsType switch
            {
                AppointmentShowAsType.Busy => EventTransparency.Opaque,
                AppointmentShowAsType.Free => EventTransparency.Transparent,
                AppointmentShowAsType.Tentative => EventTransparency.Tentative,
                AppointmentShowAsType.OutOfOffice => EventTransparency.OutOfOffice,
                AppointmentShowAsType.WorkingElsewhere => EventTransparency.WorkingElsewhere,
                _ => EventTransparency.None,
            };
        }
    }
}
