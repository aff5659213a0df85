/*
 * Contract that builds an Exchange Recurrence from a stored calendar event entity.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Storage.Entities;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events.Internal
{
	internal interface IExchangeRecurrenceFactory
	{
		Recurrence Create(OfficeSuite.Calendar.Storage.Entities.CalendarEvent calendarEvent);
	}

}
