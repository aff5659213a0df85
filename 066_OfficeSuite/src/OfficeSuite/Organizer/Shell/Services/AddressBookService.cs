/*
 * Saves a batch of email addresses to the account's mail address list, keeping only those that
 * pass MailValidation.IsValidEmailAddress and logging each rejected entry as a warning.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Utils;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Shell.Services
{
    internal class AddressBookService : IAddressBookService
    {
        private readonly IApplication application;
        private readonly ILogger logger;

        public AddressBookService(IApplication application, ILogger logger)
        {
            this.application = application;
            this.logger = logger;
        }

        public void SaveMailAddresses(Account account, IEnumerable<IEmailAddress> addressesToSave)
        {
            // Both queries are lazy, so addressesToSave is enumerated again by Any, by the save
            // call and by the loop. A null entry hands null to the validator instead of throwing
            // here.
            var invalidAddresses = addressesToSave.Where(x => !MailValidation.IsValidEmailAddress(x?.Address));
            // Except also yields distinct elements, so an entry passed twice is saved once.
            var validAddresses = addressesToSave.Except(invalidAddresses);
            if (validAddresses.Any())
            {
                var mailAccount = application.GetAccount<IMailAccount>(account);
                // If the account has no mail part, the valid addresses are dropped, while invalid
                // ones are still logged below.
                mailAccount?.MailAddresses.SaveMailAddresses(validAddresses);
            }

            foreach (var invalidAddress in invalidAddresses)
            {
                logger.LogWarn($"Attempt to save an invalid email address: {invalidAddress?.Name} <{invalidAddress?.Address}>");
            }
        }
    }
}
