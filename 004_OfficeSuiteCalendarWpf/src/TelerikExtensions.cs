/*
 * Helpers for Telerik ScheduleView appointments. One turns appointments into display proxies for a
 * given date, and the other clears an appointment's start and end, including its private fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using OfficeSuite.Calendar.Wpf.ViewModels;

public static class TelerikExtensions
{
	/// <summary>
	/// Each occurrence returned by GetAppointmentOccurences for date becomes one proxy.
	/// </summary>
	public static IEnumerable<AppointmentItemProxy> GetAppointmentItemProxies(
		this IEnumerable<IAppointment> appointments, System.DateTime date)
	{
		return appointments
            .GetAppointmentOccurences(date)
            .Select(a => 

				GetAppointmentItems(a, a.Appointment as Appointment));
	}

	/// <summary>
	/// Start, End and RecurrenceState come from the occurrence, and the rest from its master
	/// appointment. The occurrence's Appointment must be an Appointment, since a failed as cast
	/// gives null and the first property read then throws.
	/// </summary>
	private static AppointmentItemProxy GetAppointmentItems(
		Occurrence occurence, Appointment appointment)
	{
		return new AppointmentItemProxy()
		{
			Appointment = appointment,
			Body = appointment.Body,
			Category = appointment.Category,
			End = occurence.End,
			Start = occurence.Start,
			GroupResources = appointment.Resources,
			Importance = appointment.Importance,
			IsAllDayEvent = appointment.IsAllDayEvent,
			Subject = appointment.Subject,
			RecurrenceState = occurence.State,
			TimeMarker = appointment.TimeMarker,
		};
	}

	/// <summary>
	/// Sets Start and End to DateTime.MinValue through the properties, then writes the private
	/// start and end fields of AppointmentBase by reflection. If either field name is not found,
	/// GetField returns null and SetValue throws NullReferenceException.
	/// </summary>
	internal static void TurnOffTelerikMindBogglingCalculations(
            this CalendarAppointment calendarAppointment)
    {
        calendarAppointment.Start = System.DateTime.MinValue;
        calendarAppointment.End = System.DateTime.MinValue;

        var type = typeof(AppointmentBase);
        var startField = type.GetField("start", BindingFlags.NonPublic | BindingFlags.Instance);
        var endField = type.GetField("end", BindingFlags.NonPublic | BindingFlags.Instance);
        startField.SetValue(calendarAppointment, System.DateTime.MinValue);
        endField.SetValue(calendarAppointment, System.DateTime.MinValue);
    }
}
