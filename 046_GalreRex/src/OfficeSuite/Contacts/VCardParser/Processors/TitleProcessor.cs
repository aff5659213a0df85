namespace OfficeSuite.Contacts.VCardParser.Processors;

public static class TitleProcessor
{
    public static string GetTitle(string[] additionalKeyMembers, string[] values)
    {
        return string.Join(";", values);
    }
}
