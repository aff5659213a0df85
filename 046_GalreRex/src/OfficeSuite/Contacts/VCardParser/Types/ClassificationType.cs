namespace OfficeSuite.Contacts.VCardParser.Types;

/// <summary>
/// The vCard value that a contact stores as a number in its Class column.
/// </summary>
public enum ClassificationType
{
}
