namespace OfficeSuite.Contacts.VCardParser.Types;

public enum ClassificationType
{
    None,
    Public,
    Private,
    Confidential
}
