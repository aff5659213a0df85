/*
 * Contract that downloads a read-only list of Exchange appointments for a given appointment,
 * honouring cancellation.
 */
using Microsoft.Exchange.WebServices.Data;
using System.Collections.Generic;
using System.Threading;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events
{
	public interface IExchangeAppointmentSetDownloader
	{
		IReadOnlyList<Appointment> Download(Appointment appointment, CancellationToken cancellationToken);
	}
}
