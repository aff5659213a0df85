using GalreRex.Calendar.Storage.Enums;
using GalreRex.Calendar.Storage.Utils;

namespace GalreRex.Calendar.Storage.Entities;

/// <summary>
/// Extension helpers for IAppointmentLight.
/// </summary>
public static class IAppointmentLightExtensions
{
    /// <summary>
    /// The type depends only on Frequency and AttendeesCount; AppointmentLightHelper makes the
    /// decision.
    /// </summary>
    public static AppointmentLightType GetAppointmentLightType(this IAppointmentLight appointmentLight) =>
        AppointmentLightHelper.GetAppointmentLightType(appointmentLight.Frequency, appointmentLight.AttendeesCount);
}
