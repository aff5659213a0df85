/*
 * Contract that computes an occurrence number from a start, a recurrence and a recurrence id.
 */
using Microsoft.Exchange.WebServices.Data;
using System;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events.Internal
{
	public interface IExchangeOccurrenceNumberCalculator
	{
		int CalculateOccurrenceNumber(DateTime start, Recurrence recurrence, DateTime recurrenceId);
	}
}
