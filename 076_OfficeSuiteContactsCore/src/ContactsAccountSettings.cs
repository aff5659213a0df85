/*
 * Exposes per-account contact settings read through IAccountSettingsService. The instant messenger
 * extension is read again on every access. The three count limits are read once, capped at 5 and
 * cached in nullable fields for the lifetime of the instance.
 */
using System;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Contacts.Core;

public class ContactsAccountSettings : IContactsAccountSettings
{
    private readonly IAccountSettingsService accountSettingsService;
    /// <summary>
    /// Each field stays null until the matching property is first read. After that, the cached
    /// value is returned even if the stored setting later changes.
    /// </summary>
    private int? maxEmailsCount;
    private int? maxAddressesCount;
    private int? maxPhonesCount;

    public ContactsAccountSettings(IAccountSettingsService accountSettingsService)
    {
        this.accountSettingsService = accountSettingsService;
    }

    public string CustomInstantMessengerExtension =>
        accountSettingsService.GetValue(ContactsAccountSettingsDefinitions.CustomInstantMessengerExtension);

    /// <summary>
    /// Math.Min caps only from above, so a stored 8 yields 5 and a stored 3 yields 3. A negative
    /// stored value passes through unchanged.
    /// </summary>
    public int MaxEmailsCount => maxEmailsCount ??=
        Math.Min(5, accountSettingsService.GetValue(ContactsAccountSettingsDefinitions.MaxEmailsCount));

    public int MaxAddressesCount => maxAddressesCount ??=
        Math.Min(5, accountSettingsService.GetValue(ContactsAccountSettingsDefinitions.MaxAddressesCount));

    public int MaxPhonesCount => maxPhonesCount ??=
        Math.Min(5, accountSettingsService.GetValue(ContactsAccountSettingsDefinitions.MaxPhonesCount));
}
