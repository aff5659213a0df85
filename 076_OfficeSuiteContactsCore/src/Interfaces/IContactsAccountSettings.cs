/*
 * Exposes per-account limits on emails, addresses and phones, along with a custom instant
 * messenger extension string.
 */
namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IContactsAccountSettings
{
    string CustomInstantMessengerExtension { get; }

    int MaxEmailsCount { get; }

    int MaxAddressesCount { get; }

    int MaxPhonesCount { get; }
}
