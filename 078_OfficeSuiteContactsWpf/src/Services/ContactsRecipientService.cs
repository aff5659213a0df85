/*
 * Supplies email recipients drawn from an account's contacts. SearchAsync resolves the contacts
 * account on the calling thread after a dispatcher access check. It then runs the email search on
 * a thread-pool task. Each hit becomes an AccountRecipient marked as coming from contacts,
 * carrying its id, display name, email, first and last name, and the email recipient type.
 */
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Core.Services;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;

namespace OfficeSuite.Contacts.Wpf.Services;

internal class ContactsRecipientService : IRecipientSource
{
    private readonly IApplication application;
    private readonly IDispatcher dispatcher;

    public ContactsRecipientService(IApplication application, IDispatcher dispatcher)
    {
        this.application = application;
        this.dispatcher = dispatcher;
    }

    public RecipientType RecipientSourceType { get; } = RecipientType.Email;

    public Task<IEnumerable<AccountRecipient>> SearchAsync(Account account, string text, CancellationToken cancellationToken)
    {
        // Returned as is when the account has no contacts counterpart: a completed task with no
        // results.
        Task<IEnumerable<AccountRecipient>> result = Task.FromResult(Enumerable.Empty<AccountRecipient>());

        dispatcher.VerifyAccess();
        IContactsAccount? contactsAccount = application.GetAccount<IContactsAccount>(account);
        if (contactsAccount != null)
        {
            // Select is lazy, so the AccountRecipient objects are created when the caller
            // enumerates the result, not inside the task.
            result = Task.Run(() => contactsAccount
                .ContactsEmails
                .Search(new ContactsEmailLightQuery(text))
                .Select(ce =>
                    new AccountRecipient(
                        account,
                        ce.Id,
                        RecipientSource.Contacts,
                        ce.DisplayName,
                        ce.Email,
                        RecipientSourceType,
                        ce.FirstName,
                        ce.LastName
                        )));
        }

        return result;
    }
}
