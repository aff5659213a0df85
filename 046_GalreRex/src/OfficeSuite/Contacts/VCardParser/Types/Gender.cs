namespace OfficeSuite.Contacts.VCardParser.Types;

public enum Gender
{
    Unspecified,
    Male,
    Female,
    Other,
    None,
    Unknown
}
