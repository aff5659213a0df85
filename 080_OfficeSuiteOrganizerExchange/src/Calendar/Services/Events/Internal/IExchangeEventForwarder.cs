/*
 * Contract that builds an Exchange response message for an event, found by remote id and
 * recurrence id, on a given service.
 */
using Microsoft.Exchange.WebServices.Data;
using System.Threading;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events.Internal
{
	public interface IExchangeEventForwarder
	{
		ResponseMessage GetEventResponseMessage(ExchangeService exchangeService, string remoteId, long recurrenceId, CancellationToken cancellationToken);
	}
}
