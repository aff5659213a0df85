using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Exchange.Notifications;

namespace OfficeSuite.Organizer.Exchange;

/// <summary>
/// Going offline closes the account's streaming subscriptions; the spoolers open them again when they next start work.
/// </summary>
internal class ExchangeOrganizerAccountBehavior : IOrganizerAccountBehavior
{
    private readonly IEnumerable<StreamingNotificator> streamingNotificators;

    public ExchangeOrganizerAccountBehavior(IEnumerable<StreamingNotificator> streamingNotificators)
    {
        this.streamingNotificators = streamingNotificators;
    }

    public Task GoOffline(CancellationToken cancellationToken)
    {
        foreach (StreamingNotificator notificator in streamingNotificators)
            notificator.Unsubscribe();
        return Task.CompletedTask;
    }

    public Task GoOnline(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
