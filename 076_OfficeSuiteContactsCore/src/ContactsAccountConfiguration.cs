/*
 * Holds a contacts account's settings as plain settable properties, with the account type fixed to
 * Contacts. Nothing here validates or combines the values.
 */
using OfficeSuite.Contacts.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Contacts.Core;

public class ContactsAccountConfiguration : IAccountConfiguration
{
    /// <summary>
    /// The getter returns a constant, so every instance reports Contacts whatever
    /// ContactsAccountType holds.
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

    /// <summary>
    /// The three nullable counts use null for "no value given"; no range check happens here.
    /// </summary>
    public int? MaxEmailsCount { get; set; }

    public int? MaxAddressesCount { get; set; }

    public int? MaxPhonesCount { get; set; }

    public bool NeedsVcfInUniqueIdentifier { get; set; }

    public bool NoCredentials { get; set; }
}
