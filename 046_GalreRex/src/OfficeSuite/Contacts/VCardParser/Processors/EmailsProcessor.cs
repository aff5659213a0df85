using OfficeSuite.Contacts.VCardParser.Models;

namespace OfficeSuite.Contacts.VCardParser.Processors;

public static class EmailsProcessor
{
    /// <summary>INTERNET is the address kind, not its purpose, so it is not kept as the type.</summary>
    public static Email GetEmail(string[] additionalKeyMembers, string[] values)
    {
        return new Email
        {
            EmailAddress = string.Join(";", values),
            Preference = PropertyParameters.GetPreference(additionalKeyMembers),
            Type = PropertyParameters.GetType(additionalKeyMembers, "INTERNET")
        };
    }
}
