/*
 * Produces short identifiers by taking a 13-character slice of a generated string that never
 * begins with '0'. By default the string is a GUID in "N" format, which is 32 hex digits with no
 * hyphens.
 */
using System;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Organizer.Core.Threading;

namespace OfficeSuite.Contacts.Core.Services;

internal class ContactsComponentIdentifierService : IContactsComponentIdentifierService
{
    private const int Length = 13;
    private readonly Func<string> guidGenerator;

    public ContactsComponentIdentifierService() : this(() => Guid.NewGuid().ToString("N"))
    {
    }

    public ContactsComponentIdentifierService(Func<string> guidGenerator)
    {
        this.guidGenerator = guidGenerator;
    }

    public string GenerateComponentIdentifier()
    {
        var startIndex = 0;

        var guid = guidGenerator.Invoke();
        // Skips leading zeros, generating a fresh string if fewer than 13 characters would remain.
        // For example, with a 32-character string "00ab…", startIndex becomes 2 and characters 2
        // to 14 are returned.
        while (guid[startIndex] == '0')
        {
            startIndex++;
            if (startIndex > guid.Length - Length)
            {
                startIndex = 0;
                guid = guidGenerator.Invoke();
            }
        }

        return guid[startIndex..(startIndex + Length)];
    }
}
