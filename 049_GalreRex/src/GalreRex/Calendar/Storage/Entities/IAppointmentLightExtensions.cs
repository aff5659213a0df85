/*
 * Adds an extension method that classifies an IAppointmentLight by passing its Frequency and
 * AttendeesCount to AppointmentLightHelper.GetAppointmentLightType.
 */
using OfficeSuite.Calendar.Storage.Enums;
using OfficeSuite.Calendar.Storage.Utils;

namespace OfficeSuite.Calendar.Storage.Entities;

public static class IAppointmentLightExtensions
{
    public static AppointmentLightType GetAppointmentLightType(this IAppointmentLight appointmentLight) =>
        AppointmentLightHelper.GetAppointmentLightType(appointmentLight.Frequency, appointmentLight.AttendeesCount);
}
