/*
 * Supplies contact groups as recipients, in the same way the email source above supplies contacts.
 * SearchAsync checks dispatcher access, looks up the contacts account that belongs to the given
 * account, and searches its groups by the text on a thread-pool task. Each group becomes an
 * AccountRecipient of group type, marked as coming from contacts, with the group name as display
 * name and null email, first name and last name.
 */
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Core.Services;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;

namespace OfficeSuite.Contacts.Wpf.Services
{
    internal class GroupsRecipientService : IRecipientSource
    {
        private readonly IApplication application;
        private readonly IDispatcher dispatcher;

        public GroupsRecipientService(IApplication application, IDispatcher dispatcher)
        {
            this.application = application;
            this.dispatcher = dispatcher;
        }

        public RecipientType RecipientSourceType { get; } = RecipientType.Group;

        public Task<IEnumerable<AccountRecipient>> SearchAsync(Account account, string text, CancellationToken cancellationToken)
        {
            Task<IEnumerable<AccountRecipient>> result = Task.FromResult(Enumerable.Empty<AccountRecipient>());

            // The access check and the account lookup run on the calling thread, before and
            // outside the task.
            dispatcher.VerifyAccess();
            IContactsAccount? contactsAccount = application.GetAccount<IContactsAccount>(account);
            // With no contacts account, the completed empty task created above is returned
            // instead.
            if (contactsAccount != null)
            {
                result = Task.Run(() => contactsAccount
                    .Groups
                    .Search(text)
                    .Select(g =>
                        new AccountRecipient(
                            account,
                            g.Id,
                            RecipientSource.Contacts,
                            g.Name,
                            null,
                            RecipientSourceType,
                            null,
                            null
                        )));
            }

            return result;
        }
    }
}
