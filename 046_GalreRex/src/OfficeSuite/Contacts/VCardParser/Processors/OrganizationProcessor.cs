namespace OfficeSuite.Contacts.VCardParser.Processors;

/// <summary>ORG is the organisation's name followed by its units.</summary>
public static class OrganizationProcessor
{
    public static string GetOrganization(string[] additionalKeyMembers, string[] values)
    {
        return PropertyParameters.At(values, 0);
    }

    public static string GetOrganizationalUnit(string[] additionalKeyMembers, string[] values)
    {
        return values.Length > 1 ? string.Join(";", values, 1, values.Length - 1) : null;
    }
}
