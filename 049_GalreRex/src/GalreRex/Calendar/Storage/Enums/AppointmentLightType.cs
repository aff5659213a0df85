/*
 * Names the kinds reported by IAppointmentLight.AppointmentType: event, meeting or recurring.
 */
namespace OfficeSuite.Calendar.Storage.Enums;

public enum AppointmentLightType
{
    Event,
    Meeting,
    Recurring,
}
