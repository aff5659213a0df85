namespace OfficeSuite.Contacts.VCardParser.Types;

public enum VCardVersion
{
    V2_1,
    V3,
    V4
}
