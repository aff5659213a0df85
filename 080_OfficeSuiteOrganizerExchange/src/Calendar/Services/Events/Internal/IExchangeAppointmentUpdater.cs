/*
 * Contract with one Update call taking an Exchange appointment, a stored calendar event, an
 * occurrence number, a recurrence and a root event.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Storage.Entities;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events.Internal
{
	public interface IExchangeAppointmentUpdater
	{
		void Update(Appointment appointment, OfficeSuite.Calendar.Storage.Entities.CalendarEvent calendarEvent, int occurentNumber, Recurrence recurrence, OfficeSuite.Calendar.Storage.Entities.CalendarEvent root);
	}
}
