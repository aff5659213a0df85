/*
 * Supplies the values needed to create a contacts account: the account type, user name, password,
 * display name and server address, plus server capability flags, read-only folders and optional
 * count limits. It extends IAccountConfigurationContext with these contacts-specific values.
 */
using OfficeSuite.Contacts.Common;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Contacts.Core
{
    public interface ICreateContactsAccountContext : IAccountConfigurationContext
    {
        ContactsAccountType ContactsAccountType { get; }

        string Username { get; }

        string Password { get; }

        string DisplayName { get; }

        string ContactsServerAddress { get; }

        bool SupportsFolderManipulation { get; }

        bool NeedsPurposeForAddress { get; }

        bool NeedsPurposeForPhone { get; }

        string CustomInstantMessengerExtension { get; }

        string ReadonlyFolders { get; }

        int? MaxEmailsCount { get; }

        int? MaxAddressesCount { get; }

        int? MaxPhonesCount { get; }

        bool NeedsVcfInUniqueIdentifier { get; }
    }
}
