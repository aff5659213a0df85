/*
 * Shows the Graph reconnect dialog asynchronously and reconnects a given read-only list of mail
 * accounts.
 */
using OfficeSuite.Mail.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.Windows.Services
{
    public interface IGraphReconnectDialogWindowService
    {
        Task ShowDialogAsync();
        Task ReconnectAffectedAccountsAsync(IReadOnlyList<IMailAccount> accounts);
    }
}
