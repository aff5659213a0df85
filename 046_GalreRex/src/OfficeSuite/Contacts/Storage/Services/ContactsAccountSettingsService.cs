/*
 * Exposes the contacts account's read-only folder names, parsed from a serialized string setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Storage.Collections;

namespace OfficeSuite.Contacts.Storage.Services;

internal class ContactsAccountSettingsService
    : IContactsAccountSettingsService
{
    private readonly Lazy<ISet<string>> readonlyFolders;

    public ContactsAccountSettingsService(IAccountSettingsService accountSettingsService)
    {
        // Parsing runs on the first read of ReadonlyFolders, and the set is reused after that;
        // duplicate names in the setting collapse in the HashSet.
        readonlyFolders = new Lazy<ISet<string>>(() =>
        {
            var collection = new SingleColumnStringCollection
            {
                SerializedValue = accountSettingsService.GetValue<string>(ContactsAccountSettingsDefinitions
                    .ReadonlyFolders)
            };
            return new HashSet<string>(collection.ToList());
        });
    }

    public ISet<string> ReadonlyFolders => readonlyFolders.Value;
}
