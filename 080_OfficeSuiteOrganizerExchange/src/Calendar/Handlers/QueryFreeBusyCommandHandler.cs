/*
 * Answers a free/busy query for one organizer and a set of attendees over a UTC time range by
 * building a free/busy provider around the context's Exchange service and returning that
 * provider's result.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Core.Data;
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Organizer.Exchange.Dispatching;

namespace OfficeSuite.Organizer.Exchange.Calendar.Handlers;

internal class QueryFreeBusyCommandHandler : ICommandHandler<QueryFreeBusyCommand, ExchangeCommandExecutionContext, IEnumerable<FreeBusy>>
{
    private readonly Func<ExchangeService, IFreeBusyDataProvider> freeBusyDataProviderFactory;

    public QueryFreeBusyCommandHandler(Func<ExchangeService, IFreeBusyDataProvider> freeBusyDataProviderFactory)
    {
        this.freeBusyDataProviderFactory = freeBusyDataProviderFactory;
    }

    public Task<IEnumerable<FreeBusy>> Execute(QueryFreeBusyCommand command, ExchangeCommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        ExchangeService exchangeService = context.ExchangeService;
        // A new provider is made from the factory on every call, and only the shutdown token
        // reaches the fetch, so the graceful token has no effect on this query.
        return freeBusyDataProviderFactory(exchangeService).Fetch(command.StartUtc, command.EndUtc, command.Organizer, command.Attendees, shutdownCancellationToken);
    }
}
