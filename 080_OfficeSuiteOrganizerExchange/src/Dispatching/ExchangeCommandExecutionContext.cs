/*
 * Holds what one dispatch run shares: the Exchange service connection, a cap on parallel workers,
 * and an optional earlier folder sync time that callers may set later.
 */
using Microsoft.Exchange.WebServices.Data;

namespace OfficeSuite.Organizer.Exchange.Dispatching;

internal class ExchangeCommandExecutionContext
{
    public ExchangeCommandExecutionContext(
        ExchangeService exchangeService,
        int maxNumberOfParallelWorkers)
    {
        ExchangeService = exchangeService;
        MaxNumberOfParallelWorkers = maxNumberOfParallelWorkers;
    }

    public ExchangeService ExchangeService { get; }

    public int MaxNumberOfParallelWorkers { get; }

    public DateTime? FolderOldLastSyncDateUtc { get; set; } = null;
}
