using OfficeSuite.Contacts.VCardParser.Models;

namespace OfficeSuite.Contacts.VCardParser.Processors;

public static class ImppsProcessor
{
    public static Impp GetImpp(string[] additionalKeyMembers, string[] values)
    {
        return new Impp
        {
            Address = string.Join(";", values),
            Preference = PropertyParameters.GetPreference(additionalKeyMembers),
            Type = PropertyParameters.GetType(additionalKeyMembers)
        };
    }
}
