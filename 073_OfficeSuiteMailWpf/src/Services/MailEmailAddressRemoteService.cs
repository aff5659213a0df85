/*
 * Searches a mail account's server for addresses matching the text and turns them into
 * AccountRecipient values marked as remote. SearchAsync must be called on the dispatcher's thread,
 * resolves the mail account there and runs the search on the thread pool. When the account is not
 * a mail account it returns an already finished empty result.
 */
namespace OfficeSuite.Mail.Wpf.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using QuareFen.Threading.Tasks;
    using OfficeSuite.Mail.Core;
    using OfficeSuite.Mail.Storage.Entities;
    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Core;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.Enums;
    using OfficeSuite.Organizer.Wpf.Interfaces;

    internal class MailEmailAddressRemoteService : IRemoteRecipientSource, IRecipientSource
    {
        private readonly IApplication application;
        private readonly IDispatcher dispatcher;

        public RecipientType RecipientSourceType { get; } = RecipientType.Remote;

        public MailEmailAddressRemoteService(IApplication application, IDispatcher dispatcher)
        {
            this.application = application;
            this.dispatcher = dispatcher;
        }

        public Task<IEnumerable<AccountRecipient>> SearchAsync(Account account, string text, CancellationToken cancellationToken)
        {
            // Returned unchanged when the account has no mail account.
            Task<IEnumerable<AccountRecipient>> result = Task.FromResult(Enumerable.Empty<AccountRecipient>());
            dispatcher.VerifyAccess();
            IMailAccount mailAccount = application.GetAccount<IMailAccount>(account);
            if (mailAccount != null)
            {
                result = Task.Run(async () =>
                {
                    Task<IEnumerable<AccountRecipient>> searchTask = SearchInternalAsync(text, mailAccount, cancellationToken);
                    using (CancellationTokenTaskSource cancellationTokenTaskSource = new CancellationTokenTaskSource(cancellationToken))
                    {
                        // Waits for either the search or the cancellation token, so a cancelled
                        // request stops waiting even while the server search is still running.
                        await Task.WhenAny(searchTask, cancellationTokenTaskSource.Task);
                    }
                    // On cancellation this throws OperationCanceledException and the returned task
                    // ends cancelled; otherwise the finished search result is awaited and
                    // returned.
                    cancellationToken.ThrowIfCancellationRequested();
                    return await searchTask;
                });
            }
            return result;
        }

        private async Task<IEnumerable<AccountRecipient>> SearchInternalAsync(string text, IMailAccount mailAccount, CancellationToken cancellationToken)
        {
            // Each address keeps its id, name and address, is tagged as coming from the server and
            // carries this service's Remote recipient type.
            IEnumerable<MailAddress> addresses = await mailAccount.FindMailAddressesRemoteAsync(text, cancellationToken);
            IEnumerable<AccountRecipient> recipients = addresses?.Select(addr => new AccountRecipient(
                mailAccount.Account,
                addr.Id,
                RecipientSource.Server,
                addr.Name,
                addr.Address,
                RecipientSourceType,
                null,
                null));
            // A null result from the server becomes an empty sequence; the projection is lazy, so
            // recipients are built only when enumerated.
            return recipients ?? Enumerable.Empty<AccountRecipient>();
        }
    }
}
