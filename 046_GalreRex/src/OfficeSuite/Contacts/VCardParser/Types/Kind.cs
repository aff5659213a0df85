namespace OfficeSuite.Contacts.VCardParser.Types;

public enum Kind
{
    Contact,
    Group,
    Organization,
    Location
}
