using OfficeSuite.Contacts.VCardParser.Models;
using OfficeSuite.Contacts.VCardParser.Types;

namespace OfficeSuite.Contacts.VCardParser.Processors;

public static class AddressesProcessor
{
    /// <summary>The seven ADR components are in the same order in every version; 4.0 adds a LABEL parameter.</summary>
    public static Address GetAddress(string[] additionalKeyMembers, string[] values, VCardVersion version)
    {
        return new Address
        {
            PoBox = PropertyParameters.At(values, 0),
            ExtendedAddress = PropertyParameters.At(values, 1),
            Street = PropertyParameters.At(values, 2),
            Locality = PropertyParameters.At(values, 3),
            Region = PropertyParameters.At(values, 4),
            PostalCode = PropertyParameters.At(values, 5),
            Country = PropertyParameters.At(values, 6),
            Preference = PropertyParameters.GetPreference(additionalKeyMembers),
            Type = PropertyParameters.GetType(additionalKeyMembers)
        };
    }
}
