/*
 * Holds the settings entered when creating a contacts account and ties them to a general account
 * context, whose configurations it returns together with its own.
 */
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Organizer.Core;
using System.Collections.Generic;
using CommonServices = OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Contacts.Core
{
    public class CreateContactsAccountContext : ICreateContactsAccountContext
    {
        private readonly CreateAccountContext baseAccountConfig;

        public CreateContactsAccountContext(CreateAccountContext baseAccountConfiguration)
            => this.baseAccountConfig = baseAccountConfiguration;

        /// <summary>
        /// Fixed to Contacts and has no setter. The other properties keep their type defaults (null
        /// strings and counts, false flags) until a caller sets them.
        /// </summary>
        public AccountType AccountType => AccountType.Contacts;

        public ContactsAccountType ContactsAccountType { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string DisplayName { get; set; }

        public string ContactsServerAddress { get; set; }

        public bool SupportsFolderManipulation { get; set; }

        public bool NeedsPurposeForAddress { get; set; }

        public bool NeedsPurposeForPhone { get; set; }

        public string CustomInstantMessengerExtension { get; set; }

        public string ReadonlyFolders { get; set; }

        public int? MaxEmailsCount { get; set; }

        public int? MaxAddressesCount { get; set; }

        public int? MaxPhonesCount { get; set; }

        public bool NeedsVcfInUniqueIdentifier { get; set; }

        /// <summary>
        /// Always asks the base context for its list with includeSelf true, then appends this
        /// object at the end only when includeSelf is true. With includeSelf false the caller gets
        /// exactly what the base returned. With true it gets that same list with this context added
        /// last. The Add changes whatever list object the base handed back.
        /// </summary>
        public IList<IAccountConfigurationContext> GetConfigurations(bool includeSelf)
        {
            var all = this.baseAccountConfig.GetConfigurations(true);

            if (includeSelf)
            {
                all.Add(this);
            }

            return all;
        }
    }
}
