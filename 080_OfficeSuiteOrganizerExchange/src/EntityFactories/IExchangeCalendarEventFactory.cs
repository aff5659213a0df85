/*
 * Contract that builds a stored calendar event for an account and folder id from an Exchange
 * appointment and its root appointment.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Exchange.EntityFactories
{
	internal interface IExchangeCalendarEventFactory
	{
		OfficeSuite.Calendar.Storage.Entities.CalendarEvent Create(Account account, ulong folderId, Appointment appointment, Appointment rootAppointment);
	}
}
