/*
 * Picks the contact view model to show in a popup for an email address.
 * GetMailAddressPopupViewModel searches every non-temporary contacts account in parallel. Among
 * the hits it prefers those whose display name matches the given one, ignoring dots and case, and
 * among those it prefers one held by the caller's account. Without a match it builds a view model
 * with id 0 for the caller's account. Any exception is logged, and null is returned.
 */
using OfficeSuite.Contacts.Core;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.ViewModels;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Contacts.Wpf.Services
{
    internal class MailAddressPopupService : IMailAddressPopupService
    {
        private readonly IApplication application;
        private readonly Func<string, string, Account, Account, ulong, IMailAddressPopupViewModel> mailAddressPopupViewModelFactory;
        private readonly ILogger logger;

        public MailAddressPopupService(IApplication application, Func<string, string, Account, Account, ulong, IMailAddressPopupViewModel> mailAddressPopupViewModelFactory, ILogger logger)
        {
            this.application = application;
            this.mailAddressPopupViewModelFactory = mailAddressPopupViewModelFactory;
            this.logger = logger;
        }

        public async Task<IMailAddressPopupViewModel?> GetMailAddressPopupViewModel(string email, string displayName, Account account)
        {
            IMailAddressPopupViewModel? result = null;

            try
            {
                // A display name equal to the email is cleared, so the blank-name branch below can
                // accept any contact with this email.
                if (string.Equals(email, displayName, StringComparison.OrdinalIgnoreCase))
                {
                    displayName = string.Empty;
                }

                if (!string.IsNullOrWhiteSpace(email))
                {
                    List<Task<IEnumerable<IMailAddressPopupViewModel>>> tasks = new();

                    foreach (IContactsAccount contactsAccount in application.GetAccounts<IContactsAccount>().Where(acc => !acc.IsTemp))
                    {
                        // Each account is searched on its own task; the factory gets the account
                        // where the contact was found and the caller's account as separate
                        // arguments.
                        tasks.Add(Task.Run(() => contactsAccount.EmailContacts.Search(email).Select(c => mailAddressPopupViewModelFactory.Invoke(email, c.DisplayName, contactsAccount.Account, account, c.Id))));
                    }

                    List<IMailAddressPopupViewModel> emailContacts = (await Task.WhenAll(tasks)).SelectMany(x => x).ToList();

                    if (emailContacts.Any())
                    {
                        // Example: the name "J. Smith" matches a contact named "j smith", because
                        // dots are removed and case is ignored.
                        var correctContacts = emailContacts.Where(c => NameEquals(c.DisplayName, displayName)).ToList();
                        if (correctContacts.Any())
                        {
                            // If accounts A and B both hold a match and the caller's account is B,
                            // B's match wins; otherwise the first match in account order is used.
                            result = correctContacts.FirstOrDefault(c => c.ContactAccount == account) ?? correctContacts.First();
                        }
                        else if (string.IsNullOrWhiteSpace(displayName))
                        {
                            // Only a blank name lets any contact with the email stand in. A
                            // nonblank name that matches no contact falls through to the fallback.
                            result = emailContacts.FirstOrDefault(c => c.ContactAccount == account) ?? emailContacts.First();
                        }
                    }
                }

                if (result == null)
                {
                    // This also covers a blank email: the id passed is 0, and the caller's account
                    // is passed for both accounts.
                    result = mailAddressPopupViewModelFactory.Invoke(email, displayName, account, account, 0);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }


            return result;
        }

        private static bool NameEquals(string firstName, string secondName)
        {
            // A null name stays null, and two nulls compare equal.
            firstName = firstName?.Replace(".", String.Empty);
            secondName = secondName?.Replace(".", String.Empty);
            return string.Equals(firstName, secondName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
