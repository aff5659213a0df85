/*
 * Supplies email-type recipient suggestions by finding the mail account behind a generic account
 * and searching its addresses on a background task. The account lookup runs on the dispatcher
 * thread, and each address found becomes a recipient.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;

namespace OfficeSuite.Mail.Wpf.Services
{
    internal class MailEmailAddressService : IRecipientSource
    {
        private readonly Organizer.Core.IApplication application;
        private readonly IDispatcher dispatcher;

        public MailEmailAddressService(Organizer.Core.IApplication application, IDispatcher dispatcher)
        {
            this.application = application;
            this.dispatcher = dispatcher;
        }

        public RecipientType RecipientSourceType { get; } = RecipientType.Email;

        public Task<IEnumerable<AccountRecipient>> SearchAsync(Organizer.Common.Data.Account account, string text,
            CancellationToken cancellationToken)
        {
            // Default result is an already completed empty sequence, kept when the account has no
            // mail counterpart.
            var r = Task.FromResult(Enumerable.Empty<AccountRecipient>());

            // Checks that the caller is on the dispatcher's thread before the application is
            // queried.
            dispatcher.VerifyAccess();

            IMailAccount emailAccount = application.GetAccount<IMailAccount>(account);

            if (emailAccount is not null)
            {
                // The search runs on the thread pool, and each address becomes a recipient tied to
                // the original account with the Mail source.
                r = Task.Run(() => emailAccount.SearchMailAddresses(text)
                    .Select((addr) => new AccountRecipient(account, addr.Id, RecipientSource.Mail, addr.Name,
                        addr.Address, RecipientSourceType, null, null)));
            }

            return r;
        }
    }
}
