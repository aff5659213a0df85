using OfficeSuite.Contacts.VCardParser.Models;

namespace OfficeSuite.Contacts.VCardParser.Processors;

public static class TelephonesProcessor
{
    public static Telephone GetTelephone(string[] additionalKeyMembers, string[] values)
    {
        var number = string.Join(";", values);
        return new Telephone
        {
            Number = number.StartsWith("tel:") ? number.Substring(4) : number,
            Preference = PropertyParameters.GetPreference(additionalKeyMembers),
            Type = PropertyParameters.GetType(additionalKeyMembers, "VOICE")
        };
    }
}
