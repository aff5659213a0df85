/*
 * Converts any IAppointmentLight into the concrete AppointmentLight type.
 */
using OfficeSuite.Calendar.Storage.Entities;

namespace OfficeSuite.Calendar.Wpf.Extensions
{
    public static class AppointmentLightExtensions
    {
        /// <summary>
        /// An argument that already is an AppointmentLight is returned as itself, so changes to the
        /// result reach the argument. Any other implementation is copied into a new object property
        /// by property, and any property not listed in the initializer keeps its default.
        /// </summary>
        public static AppointmentLight ToAppointmentLight(this IAppointmentLight appointmentLight)
        {
            if (appointmentLight is AppointmentLight appointment)
            {
                return appointment;
            }
            else
            {
                return new AppointmentLight
                {
                    Account = appointmentLight.Account,
                    Id = appointmentLight.Id,
                    StartDate = appointmentLight.StartDate,
                    EndDate = appointmentLight.EndDate,
                    Frequency = appointmentLight.Frequency,
                    Location = appointmentLight.Location,
                    Summary = appointmentLight.Summary,
                    FolderId = appointmentLight.FolderId,
                    SyncFlag = appointmentLight.SyncFlag,
                    ComponentIdentifier = appointmentLight.ComponentIdentifier,
                    AttendeeStatus = appointmentLight.AttendeeStatus,
                    AttendeesCount = appointmentLight.AttendeesCount,
                    IsAllDay = appointmentLight.IsAllDay,
                };
            }
        }
    }
}
