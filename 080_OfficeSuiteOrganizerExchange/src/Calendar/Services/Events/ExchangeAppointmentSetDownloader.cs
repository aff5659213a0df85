/*
 * Collects an Exchange appointment together with its modified recurrence occurrences, binding all
 * of those occurrences in one batch call on the injected ExchangeService with the shared calendar
 * property set. It returns them as one flat list with the given appointment first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Organizer.Exchange.Helpers;
using OfficeSuite.Framework;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Events;

internal class ExchangeAppointmentSetDownloader : IExchangeAppointmentSetDownloader
{
    private readonly ILogger logger;
    private readonly ExchangeService exchangeService;

    public ExchangeAppointmentSetDownloader(
        ILogger logger,
        ExchangeService exchangeService)
    {
        this.logger = logger;
        this.exchangeService = exchangeService;
    }

    public IReadOnlyList<Appointment> Download(Appointment appointment, CancellationToken cancellationToken)
    {
        if (appointment is null)
        {
            throw new ArgumentNullException(nameof(appointment));
        }

        logger.LogInfo($"{nameof(ExchangeAppointmentSetDownloader)}: Executed for dataset {appointment.Subject} with Component ID {appointment.ICalUid}.");

        // The input appointment is always element zero, so a non-recurring appointment yields a
        // one-item list.
        var result = new List<Appointment> { appointment };

        // A single appointment, or a series whose ModifiedOccurrences is null, skips the server
        // call entirely.
        if (appointment.Recurrence is not null &&
            appointment.ModifiedOccurrences is not null)
        {
            var modifiedOccurrencesItemIds = appointment.ModifiedOccurrences
                .Select(x => x.ItemId)
                .ToArray();

            var itemsPropertySet = ExchangeHelper.CalendarAppointmentPropertySet;

            var itemResponses = exchangeService.BindToItems(modifiedOccurrencesItemIds, itemsPropertySet, cancellationToken);

            foreach (var itemResponse in itemResponses)
            {
                // Responses whose Item is null or not an Appointment are dropped without error, so
                // the result can hold fewer occurrences than ModifiedOccurrences lists.
                if (itemResponse.Item is Appointment recurringAppointment)
                {
                    result.Add(recurringAppointment);
                }
            }
        }

        return result;
    }
}
